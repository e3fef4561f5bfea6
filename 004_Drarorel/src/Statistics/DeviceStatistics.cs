/*
 * Measures battery drain across named sections of work. A start call records the current level and
 * time under the section name in a shared synchronized table. The matching finish call reads the
 * level again, builds a performance log event with duration and both levels, and removes the
 * entry. A level that cannot be read is reported as -1.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Drarorel.Collections;
using Drarorel.Utilities;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.SDK.Providers.Models;
using Drarorel.Runtime.Providers;

namespace Drarorel.Statistics {
	public static class DeviceStatistics
	{
		static DeviceStatistics()
		{
			batteryMeasurementsTable = new SyncTable<string, BatteryMeasurement>();
		}
		
		public static void BatteryMeasureStart(string section)
		{
			if (StringUtil.IsNullOrEmpty(section)) return;
			
			float batteryLevel = GetBatteryLevel();
			
			// Unreadable levels (-1) and a level of 0 create no entry, so the matching finish call
			// returns null.
			if (batteryLevel > 0)
			{
				BatteryMeasurement measurement = new BatteryMeasurement(batteryLevel);
				
				batteryMeasurementsTable.Add(section, measurement);
			}
		}
		
		public static CustomLogEventData BatteryMeasureFinished(string section)
		{
			BatteryMeasurement measurement;
			
			// Sections that were never started, or whose start was skipped, give null.
			if (!batteryMeasurementsTable.TryGetValue(section, out measurement)) return null;
			
			try
			{
				float batteryLevel = GetBatteryLevel();
				
				// If the level can no longer be read at finish, -1 is stored, which the event
				// reports as -100.
				measurement.Finish(batteryLevel);
				
				return new CustomLogEventData
				{
					ST1="performance",
					ST2="batteryLevel",
					S1=section,
					S2=measurement.ToDurationString(),
					Value1=measurement.ToDurationMilis(),
					Value2=(long)(measurement.startBattery * 100),
					Value3=(long)(measurement.endBattery * 100)
				};
			}
			finally
			{
				// The entry is removed even if building the event throws, so a section name can be
				// started again.
				batteryMeasurementsTable.Remove(section);
			}
		}
		
		private static float GetBatteryLevel()
		{
			var locator = ContainerProvider.Get<IProviderInstanceLocator>(false);
			
			if (locator != null)
			{
				var deviceProvider = locator.TryGet<IDeviceProvider>();
				
				if (deviceProvider != null)
				{
					var result = deviceProvider.BatteryLevel();
					
					if (!result.HasRuntimeError)
					{
						return result.Result;
					}
				}
			}
			
			return -1;
		}
		
		private static SyncTable<string, BatteryMeasurement> batteryMeasurementsTable;
		
		private class BatteryMeasurement
		{
			public BatteryMeasurement(float startBattery)
			{
				startTime = DateTime.UtcNow;
				this.startBattery = startBattery;
			}
			
			public void Finish(float batteryLevel)
			{
				endTime = DateTime.UtcNow;
				endBattery = batteryLevel;
			}
			
			public string ToDurationString()
			{
				return DateTimeUtil.ToString(endTime - startTime, true);
			}
			
			public long ToDurationMilis()
			{
				return (long)(endTime - startTime).TotalMilliseconds;
			}
			
			internal DateTime startTime;
			internal float startBattery;
			internal DateTime endTime;
			internal float endBattery;
		}
	}
	
	
}
