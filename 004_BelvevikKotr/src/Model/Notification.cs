/*
 * Holds one server notification: an id, message text, a string-to-string attribute map, a server
 * timestamp and a list of UUIDs. The ATT_KEY constants are attribute key names that callers can
 * pass to ContainsAttributes to confirm that every key they need is present before reading values.
 * Identity rests only on the first UUID. Two notifications with different ids or messages but the
 * same first UUID are equal, and all notifications without a UUID are equal to one another.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class Notification
    {
        public static readonly string ATT_KEY_NAME = "name";
        public static readonly string ATT_KEY_EQUIP_ID = "equipment_id";
        public static readonly string ATT_KEY_REWARD_ID = "reward_id";
        public static readonly string ATT_KEY_LEVEL = "level";
        public static readonly string ATT_KEY_COMMANDER_ID = "commander_id";
        public static readonly string ATT_KEY_SPAWNED = "spawned";
        public static readonly string ATT_KEY_UNIT_ID = "unit_id";
        public static readonly string ATT_KEY_BATTLE_ID = "battle_id";
        public static readonly string ATT_KEY_FOOD = "food";
        public static readonly string ATT_KEY_TIMBER = "wood";
        public static readonly string ATT_KEY_STONE = "stone";
        public static readonly string ATT_KEY_SILVER = "silver";
        public static readonly string ATT_KEY_WORKERS = "workers";
        public static readonly string ATT_KEY_ORE = "ore";
        public static readonly string ATT_KEY_UPGRADE_ID = "upgrade_id";
        public static readonly string ATT_KEY_DISTRICT_ID = "district_id";
        public static readonly string ATT_KEY_X = "x";
        public static readonly string ATT_KEY_Y = "y";
        public static readonly string ATT_KEY_ATTACKER_ID = "attacker_id";
        public static readonly string ATT_KEY_SHIELD_LEVEL = "shield_level";
        public static readonly string ATT_KEY_ITEM_ID = "item_id";

        public string Id { get; set; }
        public string Message { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        /// <summary>
        /// The getter is private, so code outside this class can set the server timestamp but
        /// cannot read it back.
        /// </summary>
        public DateTime TimestampServer { private get; set; }
        public List<string> UuidList { get; protected set; }
        /// <summary>
        /// Returns null when UuidList is empty, which is the case after the four-argument constructor
        /// alone. Equals and GetHashCode depend on this getter too.
        /// </summary>
        public string Uuid
        {
            get
            {
                return UuidList.Count > 0 ? UuidList[0] : null;
            }
        }

        /// <summary>
        /// Chains to the four-argument constructor first, which already created an empty list. This
        /// constructor then replaces that list with a one-element list, so a null uuid still makes
        /// Uuid return null.
        /// </summary>
        public Notification(string id, string msg, Dictionary<string, string> attributes, DateTime timestampServer, string uuid):this(id, msg, attributes, timestampServer)
        {
            UuidList = new List<string>(1);
            UuidList.Add(uuid);
        }
        public Notification(string id, string msg, Dictionary<string, string> attributes, DateTime timestampServer)
        {
            Id = id;
            Message = msg;
            Attributes = attributes;
            TimestampServer = timestampServer;
            UuidList = new List<string>();
        }

        /// <summary>
        /// Returns false when no keys are passed, rather than vacuously true. Otherwise it returns
        /// true only if every key is present. For example, ContainsAttributes(ATT_KEY_X, ATT_KEY_Y)
        /// needs both "x" and "y". Attributes must be non-null here, or ContainsKey throws.
        /// </summary>
        public bool ContainsAttributes(params string[]  attList)
        {
            if (attList.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < attList.Length; i++)
            {
                if (!Attributes.ContainsKey(attList[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares only Uuid through the static string.Equals, so two notifications that both lack
        /// a UUID count as equal. Because of the exact GetType check, a subclass instance never
        /// equals a base-class instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null or a different type never matches.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // Return true if the fields match:
            return string.Equals((obj as Notification).Uuid, Uuid);
        }
        
        /// <summary>
        /// Returning 0 for a null Uuid keeps hashing consistent with Equals, which treats every
        /// UUID-less notification as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return Uuid == null ? 0 : Uuid.GetHashCode();
        }
    }
}
