using System;
using Drarorel.Collections;
using Drarorel.Providers.Models;

namespace Drarorel
{
    /// <summary>
    /// Structure class grouping different data used on logging events. Used to pass custom 
    /// additional information for analytical purposes and event identification
    /// </summary>
    public class CustomLogEventData : CustomTable
    {
        public CustomLogEventData()
            : base()
        {
        }

        /// <summary>
        /// The action of the logged event
        /// </summary>
        public string Action
        {
            get { return GetString("action"); }
            // Each property stores under a fixed short key in the underlying table. Renaming a key
            // changes what the analytics data carries and makes older entries unreadable through
            // the property.
            set { this.Add("action", value); }
        }

        /// <summary>
        /// The level of the logged event
        /// </summary>
        public byte Level
        {
            get { return GetByte("level"); }
            set { this.Add("level", value); }
        }



        /// <summary>
        /// value as long
        /// </summary>
        public long Value1
        {
            // A missing entry reads as 0, so an unset value cannot be told apart from an explicit
            // 0.
            get { return GetInt64("v1", 0); }
            set { this.Add("v1", value); }
        }

        /// <summary>
        /// value as long
        /// </summary>
        public long Value2
        {
            get { return GetInt64("v2", 0); }
            set { this.Add("v2", value); }
        }

        /// <summary>
        /// value as long
        /// </summary>
        public long Value3
        {
            get { return GetInt64("v3", 0); }
            set { this.Add("v3", value); }
        }




        /// <summary>
        /// string param
        /// </summary>
        public string S1
        {
            get { return GetString("s1"); }
            set { this.Add("s1", value); }
        }
        /// <summary>
        /// string param
        /// </summary>
        public string S2
        {
            get { return GetString("s2"); }
            set { this.Add("s2", value); }
        }
        /// <summary>
        /// string param
        /// </summary>
        public string S3
        {
            get { return GetString("s3"); }
            set { this.Add("s3", value); }
        }




        /// <summary>
        /// string param
        /// </summary>
        public string ST1
        {
            get { return GetString("st1"); }
            set { this.Add("st1", value); }
        }
        /// <summary>
        /// string param
        /// </summary>
        public string ST2
        {
            get { return GetString("st2"); }
            set { this.Add("st2", value); }
        }
        /// <summary>
        /// string param
        /// </summary>
        public string ST3
        {
            get { return GetString("st3"); }
            set { this.Add("st3", value); }
        }





        /// <summary>
        /// Date param
        /// </summary>
        public DateTime Date1
        {
            get { return GetDateTime("date1"); }
            set { this.Add("date1", value); }
        }
        /// <summary>
        /// date param
        /// </summary>
        public DateTime Date2
        {
            get { return GetDateTime("date2"); }
            set { this.Add("date2", value); }
        }

        /// <summary>
        /// Event triggering delay event
        /// </summary>
        public int Delay
        {
            get { return GetInt32("delay", 0); }
            set { this.Add("delay", value); }
        }

        /// <summary>
        /// Additional object data - can be used for anything
        /// </summary>
        public object Data
        {
            get { return GetValue("data"); }
            set { this.Add("data", value); }
        }

        /// <summary>
        /// The origin of the logged event
        /// </summary>
        public string Origin
        {
            get { return GetString("origin"); }
            set { this.Add("origin", value); }
        }

        /// <summary>
        /// The analytics provider with which to track log events
        /// </summary>
        public AnalyticsProviderDestination Destination
        {
            // Kept as a field rather than a table entry, so it is not part of the key-value data.
            get { return destination; }
            set { destination = value; }
        }


        private AnalyticsProviderDestination destination;
    }
}
