using System;

namespace WorldServerLibrary.Exceptions
{
    /// <summary>
    /// No server listens at the given address, or the connection to it is lost.
    /// </summary>
    public class WorldServerConnectionError : Exception
    {
        public WorldServerConnectionError(String message) : base(message) { }
    }

    /// <summary>
    /// The server refused an argument: an unknown creature, thing, type or command.
    /// </summary>
    public class WorldServerInvalidArgument : Exception
    {
        public WorldServerInvalidArgument(String message) : base(message) { }
    }
}
