/*
 * Builds path records for the world map from a JSON array and works out timing values from them.
 * FromJson is the only code here that creates instances, since the constructor is private; it
 * skips null elements, reads each element's fields, looks up an item set through the crafting
 * service when one is named, and sets CommanderId after construction. TravelStartLocal passes the
 * stored server start time through DateTimeUtils.ServerToLocalTime on every read.
 * TravelTimeRemaining, MillisUntilArrival and JourneyCompletion each measure from that value
 * against the context clock's UtcNow and clamp their results.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model.Parse;
using Belvevik.Server.Core.Utils;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.WorldMap
{
    public class PublicPath
    {
        /// <summary>
        /// PRIVATE CONSTRUCTOR
        /// </summary>
        private PublicPath(string uid, PublicPathType pathType, string attacker, string defender, long travelTime, DateTime travelStartServer, TravelPath path, ItemSet set)
        {
            // The constructor takes no commander id, so CommanderId stays 0 until FromJson assigns
            // it.
            UID = uid;
            PathType = pathType;
            Attacker = attacker;
            Defender = defender;
            TravelTime = travelTime;
            TravelStartServer = travelStartServer;
            Path = path;
            Set = set;
        }
        //////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
        /// <summary>
        /// unique identifier of this path
        /// </summary>
        public string UID
        {
            get;
            protected set;
        }
        /// <summary>
        /// the type of a path
        /// </summary>
        public PublicPathType PathType
        {
            get;
            protected set;
        }
        /// <summary>
        /// the name of the attacking kingdom
        /// </summary>
        public string Attacker
        {
            get;
            protected set;
        }
        /// <summary>
        /// the id of the attacking kingdom
        /// </summary>
        public int CommanderId
        {
            get;
            protected set;
        }
        /// <summary>
        /// the name of the defending kingdom
        /// </summary>
        public string Defender
        {
            get;
            protected set;
        }
        /// <summary>
        /// the travel time in seconds
        /// </summary>
        public long TravelTime
        {
            get;
            protected set;
        }
        /// <summary>
        /// the start time of an incoming path on the server
        /// </summary>
        public DateTime TravelStartServer
        {
            get;
            protected set;
        }
        /// <summary>
        /// the start time of an incoming path locally
        /// </summary>
        public DateTime TravelStartLocal
        {
            // This is recomputed on each read and is the start point for all three timing
            // properties below.
            get { return DateTimeUtils.ServerToLocalTime(TravelStartServer); }
        }
        /// <summary>
        /// contains the path
        /// </summary>
        public TravelPath Path
        {
            get;
            protected set;
        }

        /// <summary>
        /// The private getter lets only this class read Set, while derived types may assign it; it
        /// is null when the JSON has no set_id value.
        /// </summary>
        protected ItemSet Set { private get; set; }

        //////////////////////////////////////////////
		//             PUBLIC FUNCTIONS             //
		//////////////////////////////////////////////
        /// <summary>
        /// Gets the incoming paths for the given state
        /// </summary>
        public static List<PublicPath> FromJson(JsonNode json)
        {
            // The result keeps input order, but null elements are skipped, so it can be shorter
            // than json.list.
            List<PublicPath> paths = new List<PublicPath>();

            foreach (JsonNode pathJson in json.list)
            {
                if (pathJson.type == JsonNode.Type.NULL)
                    continue;

                string uid = pathJson.GetField("uid").str;
                string attacker = pathJson.GetField("attacker").str;
                string defender = pathJson.GetField("defender").str;
                // The integer is cast straight to the enum with no range check, so an unknown
                // number gives an undefined enum value rather than an error.
                PublicPathType pathType = (PublicPathType)pathJson.GetField("path_type").i;
                // The number is truncated toward zero to whole seconds, so 12.9 becomes 12.
                long travelTime = (long)pathJson.GetField("travel_time").n;
                // This is kept as server time, and TravelStartLocal converts it on each read.
                DateTime travelStart = KotrContext.Instance.DateTimeFactory.Parse(pathJson.GetField("travel_start").str);
                TravelPath points = MapParserUtils.ParsePath(pathJson.GetField("travel_path"));
                ItemSet set = null;
                // The crafting service is fetched only when set_id has a value.
                if (pathJson.HasFieldValue("set_id"))
                {
                    var craftingService = KotrContext.Instance.ServerContext.Api.Services.GetService<Service.CraftingService>();
                    set = craftingService.GetItemSet(pathJson.GetField("set_id").i);
                }
                PublicPath path = new PublicPath(uid, pathType, attacker, defender, travelTime, travelStart, points, set);

                path.CommanderId = pathJson.GetField("commander_id").i;
                paths.Add(path);
            }

            return paths;
        }
        
        public TimeSpan TravelTimeRemaining
        {
            get
            {
				// The end time is the local start plus TravelTime seconds, and now is subtracted
				// from it; with a start of 10:00:00, 90 seconds of travel and now at 10:01:00, 30
				// seconds remain.
				TimeSpan timeRemaining = TravelStartLocal.Add(TimeSpan.FromSeconds(TravelTime)) - KotrContext.Instance.DateTimeFactory.UtcNow;
                // After arrival the difference is negative, so zero is returned instead.
                if (timeRemaining.Ticks > 0)
                    return timeRemaining;
                else
                    return TimeSpan.FromMilliseconds(0);
            }
        }

        public long MillisUntilArrival
        {
            get 
            {
                // TravelTimeRemaining is already at least zero, and the cast drops fractional
                // milliseconds, so 1500.7 ms becomes 1500.
                return (long)Math.Max(0, TravelTimeRemaining.TotalMilliseconds);
            }
        }

        public float JourneyCompletion
        {
            get
            {
                // Completion is elapsed ticks divided by total ticks, so 45 seconds elapsed of 90
                // gives 0.5.
                long ticksTotal = TimeSpan.FromSeconds(TravelTime).Ticks;
				long ticksTillNow = (KotrContext.Instance.DateTimeFactory.UtcNow - TravelStartLocal).Ticks;
                // With TravelTime 0 this divides by zero: positive elapsed time gives infinity and
                // returns 1, negative gives 0, and exactly zero gives NaN, which fails both checks
                // and is returned.
                float percentComplete = ((float)ticksTillNow) / ((float)ticksTotal);
                // This clamps to the 0 to 1 range: 0 before the start time and 1 after arrival.
                if (percentComplete >= 1)
                    return 1;
                else if (percentComplete <= 0)
                    return 0;

                return percentComplete;
            }
        }

        /// <summary>
        /// These two methods return the same kingdom names as the matching properties.
        /// </summary>
        public String GetAttacker() 
        {
            return Attacker;
        }

        public String GetDefender() 
        {
            return Defender;
        }
    }
}
