/*
 * Keeps the in-memory configuration of a charging park: a list of wallboxes, a list of meters, a
 * view limitation level and an accompanying string. Wallboxes are identified by SerialNumber and
 * meters by Name, and the add methods skip any entry whose key is already present, so the lists
 * hold one entry per key as long as items come in only through these methods. The list properties
 * hand out and accept the live lists, so code that writes to them directly bypasses that duplicate
 * check. ClearAll empties both lists and sets the level back to None.
 */
using System.Collections.Generic;

namespace Wallbox_Verwaltungs_Tool
{
	class ChargingParkConfiguration
	{
		private List<Wallbox> _wallboxes = new List<Wallbox>();
		private List<Meter> _meters = new List<Meter>();
	
		private LimitationLevel _viewLimitation;
		private string _viewLimitationString = string.Empty;
		
		public ChargingParkConfiguration()
		{

		}

		//--------------------------------------------------------------------------
		// Anfang Zugriffsmethoden
		//--------------------------------------------------------------------------
		public List<Wallbox> Wallboxes
		{
			get { return _wallboxes; }
			set { _wallboxes = value;}
		}

		public List<Meter> Meters
		{
			set { _meters = value; }
			get { return _meters; }
		}

		public enum LimitationLevel
		{
			None,
			User
		};

		public LimitationLevel ViewLimitation
		{
			set { _viewLimitation = value; }
			get { return _viewLimitation; }
		}

		public string ViewLimitationString
		{
			set { _viewLimitationString = value; }
			get { return _viewLimitationString; }
		}

		//--------------------------------------------------------------------------
		// Ende Zugriffsmethoden
		//--------------------------------------------------------------------------

		public bool AddWallboxToList(Wallbox wallbox)
		{
			// Scans the whole list without stopping at a match; the method returns true whether or
			// not the wallbox was added, so the result cannot tell a duplicate from a new entry.
			bool locFound = false;

			foreach (Wallbox locWallbox in _wallboxes)
			{
				if (locWallbox.SerialNumber == wallbox.SerialNumber)
				{
					locFound = true;
				}
			}

			if (locFound == false)
			{
				_wallboxes.Add(wallbox);
			}
			return true;
		}

		
		/// <summary>
		/// Each incoming wallbox is checked against the current list, which already contains items
		/// added earlier from the same batch, so a serial number repeated within the batch is added
		/// once. Returns true in every case.
		/// </summary>
		public bool AddNewWallboxesToList(List<Wallbox> wallboxes)
		{
			
			bool locFound = false;

			foreach (Wallbox locWallbox in wallboxes)
			{
				// Reset for every incoming item so a match found for the previous item does not
				// suppress this one.
				locFound = false;

				foreach (Wallbox wallbox in _wallboxes)
				{
					if (wallbox.SerialNumber == locWallbox.SerialNumber)
					{
						locFound = true;
					}
				}

				if (locFound == false)
				{
					_wallboxes.Add(locWallbox);
				}
			}
			return true;
		}

		//--------------------------------------------------------------------------
		public bool IsWallboxOnList(Wallbox wallbox)
		{
			// Compares only SerialNumber, so a different Wallbox object with the same serial
			// number counts as present.
			bool locFound = false;

			foreach (Wallbox locWallbox in _wallboxes)
			{
				if (locWallbox.SerialNumber == wallbox.SerialNumber)
				{
					locFound = true;
				}
			}
			return locFound;
		}
		
		//--------------------------------------------------------------------------
		public bool RemoveWallboxFromList(Wallbox wallbox)
		{
			bool locFound = false;

			foreach (Wallbox locWallbox in _wallboxes)
			{
				if (locWallbox.SerialNumber == wallbox.SerialNumber)
				{
					// Removing inside the foreach works only because the break leaves the loop
					// before the enumerator advances; without it List<T> throws on the next step.
					// Only the first match is removed.
					_wallboxes.Remove(locWallbox);
					locFound = true;
					break;
				}
			}
 
			return locFound;
		}
		/// <summary>
		/// Same removal as the overload above, keyed by a serial number string; returns false when
		/// nothing matched.
		/// </summary>
		public bool RemoveWallboxFromList(string wallboxSerialNumber)
		{
			bool locFound = false;

			foreach (Wallbox locWallbox in _wallboxes)
			{
				if (locWallbox.SerialNumber == wallboxSerialNumber)
				{
					_wallboxes.Remove(locWallbox);
					locFound = true;
					break;
				}
			}

			return locFound;
		}
		//--------------------------------------------------------------------------

		public bool AddMeterToList(Meter meter)
		{
			// Meters are keyed by Name the way wallboxes are keyed by SerialNumber; the result is
			// true whether or not the meter was added.
			bool locFound = false;

			foreach (Meter locMeter in _meters)
			{
				if (locMeter.Name == meter.Name)
				{
					locFound = true;
				}
			}

			if (locFound == false)
			{
				_meters.Add(meter);
			}
			return true;
		}


		/// <summary>
		/// Batch merge by Name, following the same scheme as AddNewWallboxesToList, including
		/// once-only adding of names repeated within the batch.
		/// </summary>
		public bool AddNewMetersToList(List<Meter> meters)
		{

			bool locFound = false;

			foreach (Meter locMeter in meters)
			{
				locFound = false;

				foreach (Meter meter in _meters)
				{
					if (meter.Name == locMeter.Name)
					{
						locFound = true;
					}
				}

				if (locFound == false)
				{
					_meters.Add(locMeter);
				}
			}
			return true;
		}

		//--------------------------------------------------------------------------
		public bool IsMeterOnList(Meter meter)
		{
			bool locFound = false;

			foreach (Meter locMeter in _meters)
			{
				if (locMeter.Name == meter.Name)
				{
					locFound = true;
				}
			}
			return locFound;
		}

		//--------------------------------------------------------------------------
		public bool RemoveMeterFromList(Meter meter)
		{
			bool locFound = false;

			foreach (Meter locMeter in _meters)
			{
				if (locMeter.Name == meter.Name)
				{
					// The break that follows is what keeps this removal from invalidating the
					// running enumerator.
					_meters.Remove(locMeter);
					locFound = true;
					break;
				}
			}

			return locFound;
		}
		//--------------------------------------------------------------------------
		public bool RemoveMeterFromList(string meterName)
		{
			bool locFound = false;

			foreach (Meter locMeter in _meters)
			{
				if (locMeter.Name == meterName)
				{
					_meters.Remove(locMeter);
					locFound = true;
					break;
				}
			}
			return locFound;
		}
		//--------------------------------------------------------------------------
		public bool ClearAll()
		{
			// ViewLimitationString is not touched, so it keeps its text while the level returns to
			// None.
			_wallboxes.Clear();
			_meters.Clear();
			_viewLimitation = LimitationLevel.None;

			return true;
		}
	}
	
}
