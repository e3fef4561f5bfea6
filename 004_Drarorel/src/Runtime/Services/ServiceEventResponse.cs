/*
 * Carries a service's reply to the client: an optional error, a latency in milliseconds and a list
 * of events, and writes them to a Builder or reads them from a Parser. The field layout depends on
 * the protocol version. From 40400 on, latency sits between error and events; below that it is
 * left out. Instances can be pooled: Reset empties error, cw and the event list, Clear runs the
 * base clear first, and Dispose hands the object back to InstanceProvider.
 */
using System;

using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Services
{
	/// <summary>
	/// 服务的事件响应对象，它包含服务对应的客户端应该响应的底层事件或者通知事件，以及相关的错误信息。
	/// </summary>
	public class ServiceEventResponse : ServiceResponse, IPoolable, IDisposable
	{
        private PoolableMode mode;

		/// <summary>
		/// 服务响应延迟，单位为毫秒
		/// </summary>
		protected int latency;
        
		/// <summary>
		/// 返回的下级消息事件集合
		/// </summary>
		protected Collection<Event> events;

		/// <summary>
		/// 创建一个服务响应消息包实例。
		/// </summary>
		public ServiceEventResponse()
		{
			// Created here so Events is never null on a fresh object; latency stays 0 and error
			// stays unset.
			this.events = new Collection<Event>();
		}

		/// <summary>
		/// 创建一个服务响应消息包实例。
		/// </summary>
		/// <param name="latency">服务响应延迟</param>
		/// <param name="error">返回的错误</param>
		public ServiceEventResponse(int latency, ServiceError error = null)
		{
			this.error = error;
			this.latency = latency;
			this.events = new Collection<Event>();
		}

        public PoolableMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
            }
        }

        public int Capacity
        {
            get { return 0; }
        }

        public void Reset()
        {
            error = null;
            cw = null;
            // The same collection is emptied in place rather than replaced, so a reference taken
            // from Events sees it empty.
            events.Clear();
        }

        public void Free()
        {
        }

        public void Dispose()
        {
            // Nothing is cleared here; clearing is left to Reset and Clear.
            InstanceProvider.Release<ServiceEventResponse>(this);
        }
        
		/// <summary>
		/// 获取服务响应延迟
		/// </summary>
		public int Latency
		{
			get
			{
				return this.latency;
			}
			internal set
			{
				this.latency = value;
			}
		}

		/// <summary>
		/// 返回的下级消息事件集合
		/// </summary>
		public Collection<Event> Events
		{
			get
			{
				return this.events;
			}
		}
        
		public override void Clear()
		{
			base.Clear();
			// Base state is cleared first, then this type's fields; latency is not reset by either
			// step.
			this.Reset();
		}

		/// <summary>
		/// 通消息对象进行序列化。
		/// </summary>
		/// <param name="builder">用于写入序列化数据的Builder实例。</param>
		public override void Serialize(Builder builder)
		{
            // The order must match Deserialize for the same version, e.g. version 40300 writes
            // error then events, with no latency.
            if (builder.Version >= 40400)
            {
                builder.Write("error", this.error);
			    builder.Write("latency", this.latency);
			    builder.WriteArray("events", this.events);
            }
            else
            {
                builder.Write("error", this.error);
			    builder.WriteArray("events", this.events);
            }
		}

        /// <summary>
        /// 通过反序列化文本构造Message对象实例。
        /// </summary>
        /// <param name="parser">用于反序列化的Parser对象</param>
        public override void Deserialize(Parser parser)
        {
            if (parser.Version >= 40400)
            {
                this.error = parser.Read<ServiceError>("error");
                this.latency = parser.ReadInt32("latency");
                // The parsed collection replaces the one made in the constructor rather than
                // filling it.
                this.events = parser.ReadCollection<Event>("events");
            }
            else
            {
                this.error = parser.Read<ServiceError>("error");
                // Latency is not read on this path, so it keeps whatever value the object already
                // held.
                this.events = parser.ReadCollection<Event>("events");
            }
        }
	}
}
