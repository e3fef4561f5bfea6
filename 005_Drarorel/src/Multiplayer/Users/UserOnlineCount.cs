/*
 * Reports online user numbers as a total, a count for the domain and a root Counter, written as
 * three named fields.
 */
using System;

using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class UserOnlineCount : Serializable
    {
        private readonly int total;
        private readonly int domain;
        private readonly Counter root;

        public UserOnlineCount()
        {
        }
        /// <summary>
        /// The fields are readonly, so only this protected constructor gives them values; the
        /// public one leaves them at 0 and null.
        /// </summary>
        protected UserOnlineCount(Counter root, int total, int domain)
        {
            this.root = root;
            this.total = total;
            this.domain = domain;
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("total", total);
            builder.Write("domain", domain);
            builder.Write("root", root);
        }
    }
}
