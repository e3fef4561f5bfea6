/*
 * Client-side trace event whose user data sits in a positional CustomList (index, group, domain,
 * country) and whose payload sits in a positional values list read by typed accessors for slots
 * 0–13. Fill copies the game ID and user data from a game context and sets the send delay to the
 * time elapsed since creation. Getters fall back to 0, an empty string, KEYWORD_UNKNOWN or
 * COUNTRY_UNKNOWN when the user list is too short.
 */
using System;

using Drarorel.Collections;
using Drarorel.Context.Game;
using Drarorel.Utilities;




namespace Drarorel.Tracing
{
    [Serializable]
    public class ClientTraceEvent : TraceEvent
    {
        private const string KEYWORD_UNKNOWN = "unkown";
        private const string COUNTRY_UNKNOWN = "XXX";



        public ClientTraceEvent()
        {
        }


        /// <summary>
        /// Passes an Unknown server type, nulls and DateTime.MinValue for the base fields this
        /// overload does not take.
        /// </summary>
        public ClientTraceEvent(DateTime createTime, string action, int version, CustomList values, int sendDelay = 0)
            : base(TraceServerTypes.Unknown, null, createTime, sendDelay, DateTime.MinValue, null, action, version, values)
        {
           
        }


        public long UserIndex
        {
            get
            {
                if (CustomList.IsNullOrEmpty(user)) return 0;

                return user.GetInt64(0, 0);
            }

            // Creates the list when missing, overwrites slot 0 when present, or appends to an
            // empty list, so the index always lands at slot 0.
            set
            {

                if (user == null)
                {
                    user = new CustomList();
                    user.Add(value);
                }
                else if (user.Count > 0)
                {
                    user[0] = value;
                }
                else
                {
                    user.Add(value);
                }
            }
        }


        public string UserGroup
        {
            get
            {
                if (CustomList.IsNullOrEmpty(user) || user.Count < 2) return string.Empty;

                return user.GetString(1, null);
            }
        }


        public string UserDomain
        {
            get
            {
                if (CustomList.IsNullOrEmpty(user) || user.Count < 3) return KEYWORD_UNKNOWN;

                return user.GetString(2, null);
            }

            // Does nothing without an existing non-empty user list; otherwise pads with nulls up
            // to slot 2 before writing it.
            set
            {
                if (CustomList.IsNullOrEmpty(user)) return;

                while (user.Count < 3) user.Add(null);
                user[2] = value;
            }
        }


        public string UserCountry
        {
            get
            {
                if (CustomList.IsNullOrEmpty(user) || user.Count < 4) return COUNTRY_UNKNOWN;

                return user.GetString(3, null);
            }

            set
            {
                if (CustomList.IsNullOrEmpty(user)) return;

                while (user.Count < 4) user.Add(user.Count == 2 ? KEYWORD_UNKNOWN : null);
                user[3] = value;                
            }
        }


        public int SendDelay { get { return sendDelay; } }


        public string Action_Value { get { return values.GetString(0, null); } }


        public string St1_Value { get { return values.GetString(1, null); } }


        public string St2_Value { get { return values.GetString(2, null); } }


        public string St3_Value { get { return Values.GetString(3, null); } }


        public byte Level_Value { get { return values.GetByte(4); } }


        public long Value1_Value { get { return values.GetInt64(5, 0); } }


        public long Value2_Value { get { return values.GetInt64(6, 0); } }


        public long Value3_Value { get { return values.GetInt64(7, 0); } }


        public string String1_Value { get { return values.GetString(8, null); } }


        public string String2_Value { get { return values.GetString(9, null); } }


        public string String3_Value { get { return values.GetString(10, null); } }


        public DateTime Date1_Value { get { return values.GetDateTime(11); } }


        public DateTime Date2_Value { get { return values.GetDateTime(12); } }


        public string Data_Value 
        { 
            get 
            { 
                // Slot 13 may hold any object; it is turned into text with ToString, and null
                // stays null.
                var data = values.GetValue(13); 

                return (data == null) ? null : data.ToString(); 
            } 
        }
        

        internal void Fill(IGameContext gc)
        {
            if (gc != null && gc.Setup != null)
            {
                gameID = gc.Setup.GameID;

                // Without a country only the index is stored, so the domain and country getters
                // return their fallbacks.
                if (StringUtil.IsNullOrEmpty(gc.Setup.UserCountry))
                {
                    user = new CustomList { gc.UserIndex };
                }
                else
                {
                    user = new CustomList { gc.UserIndex, null, gc.Setup.UserDomain, gc.Setup.UserCountry };
                }
            }

            // Elapsed milliseconds since createTime, clamped at 0, e.g. created 250 ms ago gives
            // 250 and a future createTime gives 0.
            sendDelay = Math.Max(0, (int)(DateTime.UtcNow - createTime).TotalMilliseconds);
        }
    }
}
