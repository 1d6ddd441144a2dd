// Stand-in for the world server, the 2D world simulator that the program drives, which can't be
// had here: a plain console program that keeps a world in memory and serves the client's protocol
// (see the README) on 127.0.0.1, at the port given as its first argument (4011 when none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace WorldServerStub
{
    class Item
    {
        public String Id, Name, Color;
        public int Category;
        public double X1, Y1, X2, Y2;
    }

    class Leaflet
    {
        public int Points;
        public List<String> Goals = new List<String>();
    }

    class Creature : Item
    {
        public double Pitch, Fuel = Program.StartFuel, Vr, Vl, TargetX, TargetY;
        public bool HasTarget, Camera, Started;
        public int Bag;
        public List<Leaflet> Leaflets = new List<Leaflet>();
    }

    class Program
    {
        public const double StartFuel = 1000;
        const double FuelPerUnit = 0.5;
        const double Width = 800, Height = 600;
        const double CameraHalfAngle = Math.PI / 3, CameraRange = 1000;
        const double SackReach = 40, EatReach = 30;
        const double CreatureSize = 10;
        const int JewelsPerColor = 5;
        static readonly String[] Colors = { "Red", "Green", "Blue", "Yellow", "Magenta", "White" };

        private List<Item> items = new List<Item>();
        private int nextId = 1;
        private Random random = new Random();

        static void Main(String[] args)
        {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : 4011;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("World server stand-in listening on 127.0.0.1:" + port);
            Program world = new Program();
            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                    world.Serve(client);
        }

        private void Serve(TcpClient client)
        {
            client.NoDelay = true;
            StreamReader reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream());
            writer.NewLine = "\n";
            writer.AutoFlush = true;
            try
            {
                writer.WriteLine("World server stand-in ready");
                String line;
                while ((line = reader.ReadLine()) != null)
                {
                    String reply;
                    try
                    {
                        reply = "ok " + Answer(line.Trim().Split(' '));
                    }
                    catch (Exception exc) when (exc is ArgumentException || exc is FormatException || exc is IndexOutOfRangeException)
                    {
                        reply = "error " + exc.Message.Replace('\n', ' ');
                    }
                    writer.WriteLine(reply.TrimEnd());
                }
            }
            catch (IOException)
            {
                // The client went away; wait for the next one.
            }
        }

        private String Answer(String[] word)
        {
            switch (word[0])
            {
                case "creature":
                    Creature creature = new Creature { Pitch = Number(word[3]) * Math.PI / 180 };
                    GiveLeaflets(creature);
                    return Add(creature, 0, "None", Number(word[1]), Number(word[2]), Number(word[1]), Number(word[2]));
                case "brick":
                    return Add(new Item(), 1, Colors[Type(word[1], Colors.Length)], Number(word[2]), Number(word[3]), Number(word[4]), Number(word[5]));
                case "jewel":
                    return Add(new Item(), 3, Colors[Type(word[1], Colors.Length)], Number(word[2]), Number(word[3]), Number(word[2]), Number(word[3]));
                case "food":
                    return Add(new Item(), 21 + Type(word[1], 2), "None", Number(word[2]), Number(word[3]), Number(word[2]), Number(word[3]));
                case "camera":
                    CreatureById(word[1]).Camera = true;
                    return "";
                case "start":
                    CreatureById(word[1]).Started = true;
                    return "";
                case "leaflet":
                    return String.Join(" ", items.OfType<Creature>().SelectMany(c => c.Leaflets).SelectMany(l => l.Goals));
                case "state":
                    Step();
                    return State(items.OfType<Creature>().FirstOrDefault(c => c.Name == word[1]) ?? throw new ArgumentException("unknown creature " + word[1]));
                case "goto":
                    Creature going = CreatureById(word[1]);
                    going.Vr = Number(word[2]);
                    going.Vl = Number(word[3]);
                    going.TargetX = Number(word[4]);
                    going.TargetY = Number(word[5]);
                    going.HasTarget = true;
                    return "";
                case "angle":
                    Creature turning = CreatureById(word[1]);
                    turning.Vr = Number(word[2]);
                    turning.Vl = Number(word[3]);
                    turning.Pitch = Number(word[4]);
                    turning.HasTarget = false;
                    return "";
                case "sack":
                    Creature sacking = CreatureById(word[1]);
                    Item jewel = ThingByName(word[2]);
                    if (jewel.Category != 3 || Distance(sacking, jewel) > SackReach)
                        return "";
                    items.Remove(jewel);
                    sacking.Bag++;
                    return jewel.Name;
                case "eat":
                    Creature eating = CreatureById(word[1]);
                    Item food = ThingByName(word[2]);
                    if ((food.Category == 21 || food.Category == 22) && Distance(eating, food) <= EatReach)
                    {
                        items.Remove(food);
                        eating.Fuel = StartFuel;
                    }
                    return "";
                default:
                    throw new ArgumentException("unknown command " + word[0]);
            }
        }

        private String Add(Item item, int category, String color, double x1, double y1, double x2, double y2)
        {
            item.Id = (nextId++).ToString();
            item.Name = (category == 0 ? "Creature" : category == 1 ? "Brick" : category == 3 ? "Jewel" : "Food") + "_" + item.Id;
            item.Category = category;
            item.Color = color;
            item.X1 = x1;
            item.Y1 = y1;
            item.X2 = x2;
            item.Y2 = y2;
            items.Add(item);
            return item.Id + " " + item.Name;
        }

        // Three leaflets of up to three colours each, one or two jewels a colour, never asking
        // for more jewels of a colour than the world holds.
        private void GiveLeaflets(Creature creature)
        {
            int[] asked = new int[Colors.Length];
            for (int l = 0; l < 3; l++)
            {
                Leaflet leaflet = new Leaflet();
                foreach (int color in Enumerable.Range(0, Colors.Length).OrderBy(c => random.Next()).Take(3))
                {
                    int count = Math.Min(1 + random.Next(2), JewelsPerColor - asked[color]);
                    if (count > 0)
                    {
                        asked[color] += count;
                        leaflet.Points += count;
                        leaflet.Goals.Add(Colors[color] + " " + count);
                    }
                }
                creature.Leaflets.Add(leaflet);
            }
        }

        // Moves each started creature by up to its speed, toward its target or along its heading,
        // inside the world and as far as its fuel lasts.
        private void Step()
        {
            foreach (Creature creature in items.OfType<Creature>().Where(c => c.Started))
            {
                double reach = Math.Min((creature.Vr + creature.Vl) / 2, creature.Fuel / FuelPerUnit);
                if (creature.HasTarget)
                {
                    double dx = creature.TargetX - creature.X1, dy = creature.TargetY - creature.Y1;
                    if (dx != 0 || dy != 0)
                        creature.Pitch = Math.Atan2(dy, dx);
                    reach = Math.Min(reach, Math.Sqrt(dx * dx + dy * dy));
                }
                double x = Math.Max(0, Math.Min(Width, creature.X1 + reach * Math.Cos(creature.Pitch)));
                double y = Math.Max(0, Math.Min(Height, creature.Y1 + reach * Math.Sin(creature.Pitch)));
                creature.Fuel = Math.Max(0, creature.Fuel - FuelPerUnit * Math.Sqrt((x - creature.X1) * (x - creature.X1) + (y - creature.Y1) * (y - creature.Y1)));
                creature.X1 = creature.X2 = x;
                creature.Y1 = creature.Y2 = y;
            }
        }

        private String State(Creature creature)
        {
            List<String> records = new List<String>();
            records.Add(Text(creature.Id, 0, creature.X1, creature.Y1, creature.X2, creature.Y2, creature.Color, 0,
                creature.Name, creature.Pitch * 180 / Math.PI, creature.Fuel, (creature.Vr + creature.Vl) / 2,
                creature.Vr - creature.Vl, 1, CreatureSize, creature.Bag,
                items.OfType<Creature>().ToList().IndexOf(creature), creature.Leaflets.Count)
                + String.Concat(creature.Leaflets.Select(l => Text("", l.Points, l.Goals.Count) + " " + String.Join(" ", l.Goals))));
            if (creature.Camera)
                foreach (Item thing in items.Where(t => t != creature && Sees(creature, t)))
                    records.Add(Text(thing.Name, thing.Category, thing.X1, thing.Y1, thing.X2, thing.Y2, thing.Color, Distance(creature, thing)));
            return String.Join(";", records);
        }

        // Within range, and the thing's nearest point within the cone ahead of the heading.
        private bool Sees(Creature creature, Item thing)
        {
            double dx = Math.Max(thing.X1, Math.Min(thing.X2, creature.X1)) - creature.X1;
            double dy = Math.Max(thing.Y1, Math.Min(thing.Y2, creature.Y1)) - creature.Y1;
            if (dx == 0 && dy == 0)
                return true;
            double off = Math.IEEERemainder(Math.Atan2(dy, dx) - creature.Pitch, 2 * Math.PI);
            return Math.Abs(off) <= CameraHalfAngle && Math.Sqrt(dx * dx + dy * dy) <= CameraRange;
        }

        // From the creature to the thing's nearest point.
        private static double Distance(Creature creature, Item thing)
        {
            double dx = Math.Max(thing.X1, Math.Min(thing.X2, creature.X1)) - creature.X1;
            double dy = Math.Max(thing.Y1, Math.Min(thing.Y2, creature.Y1)) - creature.Y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        private Creature CreatureById(String id)
        {
            return items.OfType<Creature>().FirstOrDefault(c => c.Id == id) ?? throw new ArgumentException("unknown creature " + id);
        }

        private Item ThingByName(String name)
        {
            return items.FirstOrDefault(t => t.Name == name) ?? throw new ArgumentException("unknown thing " + name);
        }

        private static int Type(String word, int types)
        {
            int type = Int32.Parse(word, CultureInfo.InvariantCulture);
            if (type < 0 || type >= types)
                throw new ArgumentException("unknown type " + word);
            return type;
        }

        private static double Number(String word)
        {
            return Double.Parse(word, CultureInfo.InvariantCulture);
        }

        private static String Text(params object[] values)
        {
            return String.Join(" ", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
        }
    }
}
