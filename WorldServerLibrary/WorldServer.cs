using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using WorldServerLibrary.Exceptions;
using WorldServerLibrary.Model;

namespace WorldServerLibrary
{
    /// <summary>
    /// TCP client of the world server: one text line a request and one a reply, "ok ..." or
    /// "error ...", numbers in the invariant culture (the protocol is in the README).
    /// </summary>
    public class WorldServer
    {
        private String host;
        private int port;
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;

        public WorldServer(String host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public bool IsConnected
        {
            get { return client != null && client.Connected; }
        }

        /// <summary>
        /// Opens the connection and returns the server's greeting.
        /// </summary>
        public String Connect()
        {
            try
            {
                client = new TcpClient(host, port);
                client.NoDelay = true;
                reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream());
                writer.NewLine = "\n";
                writer.AutoFlush = true;
                return reader.ReadLine();
            }
            catch (Exception exc) when (exc is SocketException || exc is IOException)
            {
                throw new WorldServerConnectionError(exc.Message);
            }
        }

        public void NewCreature(double x, double y, double pitch, out String id, out String name)
        {
            String[] reply = Send("creature {0} {1} {2}", x, y, pitch).Split(' ');
            id = reply[0];
            name = reply[1];
        }

        public void NewBrick(int type, double x1, double y1, double x2, double y2)
        {
            Send("brick {0} {1} {2} {3} {4}", type, x1, y1, x2, y2);
        }

        public void NewJewel(int type, double x, double y)
        {
            Send("jewel {0} {1} {2}", type, x, y);
        }

        public void NewFood(int type, double x, double y)
        {
            Send("food {0} {1} {2}", type, x, y);
        }

        public void SendStartCamera(String id)
        {
            Send("camera {0}", id);
        }

        public void SendStartCreature(String id)
        {
            Send("start {0}", id);
        }

        /// <summary>
        /// Returns the leaflets of the world's creatures as colour words, each followed by its count.
        /// </summary>
        public String SendLeaflet()
        {
            return Send("leaflet");
        }

        /// <summary>
        /// Returns the creature itself first, then each thing its camera sees.
        /// </summary>
        public IList<Thing> SendGetCreatureState(String name)
        {
            IList<Thing> things = new List<Thing>();
            foreach (String record in Send("state {0}", name).Split(';'))
            {
                String[] field = record.Trim().Split(' ');
                Thing thing = things.Count == 0 ? ReadCreature(field) : new Thing();
                thing.Name = field[0];
                thing.CategoryId = Int32.Parse(field[1], CultureInfo.InvariantCulture);
                thing.X1 = Number(field[2]);
                thing.Y1 = Number(field[3]);
                thing.X2 = Number(field[4]);
                thing.Y2 = Number(field[5]);
                thing.Material = new Material { Color = field[6] };
                thing.DistanceToCreature = Number(field[7]);
                things.Add(thing);
            }
            return things;
        }

        public void SendSetGoTo(String id, double vr, double vl, double x, double y)
        {
            Send("goto {0} {1} {2} {3} {4}", id, vr, vl, x, y);
        }

        public void SendSetAngle(String id, double vr, double vl, double angle)
        {
            Send("angle {0} {1} {2} {3}", id, vr, vl, angle);
        }

        public void SendEatIt(String id, String name)
        {
            Send("eat {0} {1}", id, name);
        }

        /// <summary>
        /// Returns the name of the jewel put into the creature's bag, or an empty string.
        /// </summary>
        public String SendSackIt(String id, String name)
        {
            return Send("sack {0} {1}", id, name);
        }

        // After the common fields: long name, pitch (degrees), fuel, speed, wheel, motor system,
        // size, reward, index, then the number of leaflets, each as points, goal count and pairs
        // of colour and count.
        private Creature ReadCreature(String[] field)
        {
            Creature creature = new Creature();
            creature.LongName = field[8];
            creature.Pitch = Number(field[9]);
            creature.Fuel = Number(field[10]);
            creature.Speed = Number(field[11]);
            creature.Wheel = Number(field[12]);
            creature.MotorSystem = (int)Number(field[13]);
            creature.Size = Number(field[14]);
            creature.Reward = Number(field[15]);
            creature.index = (int)Number(field[16]);
            creature.NumberOfLeaflets = (int)Number(field[17]);
            creature.HasLeaflet = creature.NumberOfLeaflets > 0;
            int next = 18;
            for (int l = 0; l < creature.NumberOfLeaflets; l++)
            {
                Leaflet leaflet = new Leaflet();
                leaflet.Points = field[next];
                leaflet.NumGoals = field[next + 1];
                next += 2;
                for (int g = 0; g < Int32.Parse(leaflet.NumGoals); g++, next += 2)
                {
                    leaflet.GoalsList.Add(new Goal { Color = field[next], NumRequest = Int32.Parse(field[next + 1]) });
                }
                creature.LeafletList.Add(leaflet);
            }
            return creature;
        }

        private static double Number(String text)
        {
            return Double.Parse(text, CultureInfo.InvariantCulture);
        }

        // Sends one request line and returns what follows "ok" in the reply.
        private String Send(String format, params object[] args)
        {
            String reply;
            try
            {
                writer.WriteLine(String.Format(CultureInfo.InvariantCulture, format, args));
                reply = reader.ReadLine();
            }
            catch (IOException exc)
            {
                throw new WorldServerConnectionError(exc.Message);
            }
            if (reply == null)
                throw new WorldServerConnectionError("the server closed the connection");
            if (reply.StartsWith("error"))
                throw new WorldServerInvalidArgument(reply.Substring(5).Trim());
            return reply.Substring(2).Trim();
        }
    }
}
