/*
 * Holds the settings of one load management group: a master wallbox name, slave wallbox names, a
 * meter name, a group id, flags for imbalance protection, IT network and external meter, and three
 * numbered current limits each for the sub distribution, the operator limit within it and the main
 * distribution, plus a minimum current. A new instance starts with every number at zero and every
 * flag off; SetToDefault loads the working defaults. CheckValues then tests that, for each of the
 * three numbered limits, main is at least sub and sub is at least operator.
 */
using System.Collections.Generic;

namespace Wallbox_Verwaltungs_Tool
{
	class DataSet_Dlm
	{
		/// <summary>
		/// The three structs serve only as holders for the same Off/On text pair, matching the bool
		/// flags below.
		/// </summary>
		public struct ExternalMeterEnableString
		{
			public const string Off = "Off";
			public const string On = "On";
		}

		public struct ImbalanceProtectionString
		{
			public const string Off = "Off";
			public const string On = "On";
		}

		public struct ItNetworkString
		{
			public const string Off = "Off";
			public const string On = "On";
		}

		public DataSet_Dlm()
		{

		}
		/// <summary>
		/// Wallboxes and the meter are referenced by name strings, not by Wallbox or Meter objects.
		/// </summary>
		private string _masterWallbox = string.Empty;
		private List<string> _slaveWallboxes = new List<string>();

		private string _meter = string.Empty;

		/// <summary>
		/// Until SetToDefault runs these stay zero or false; CheckValues on a fresh instance
		/// compares only zeros and passes.
		/// </summary>
		private int    _groupId;
		private bool   _imbalanceProtection;
		private bool   _itNetworkAvailable;
		private int    _subDistributionLimit1;
		private int    _subDistributionLimit2;
		private int    _subDistributionLimit3;
		private int    _operatorSubDistributionLimit1;
		private int    _operatorSubDistributionLimit2;
		private int    _operatorSubDistributionLimit3;
		private int     _minimumCurrent;
		private int    _mainDistributionLimit1;
		private int     _mainDistributionLimit2;
		private int	   _mainDistributionLimit3;
		private bool   _externalMeterEnable;

		//--------------------------------------------------------------------------
		// Anfang Zugriffsmethoden
		//--------------------------------------------------------------------------
		public string MasterWallbox
		{
			get { return _masterWallbox; }
			set { _masterWallbox = value; }
		}

		public List<string> SlaveWallboxes
		{
			// Returns the live list, so callers adding or removing names change this data set
			// directly.
			get { return _slaveWallboxes; }
			set { _slaveWallboxes = value; }
		}
		
		public string Meter
		{
			get { return _meter; }
			set { _meter = value; }
		}

		public int GroupId
		{
			get { return _groupId; }
			set { _groupId = value;}
		}
		public bool ImbalanceProtection
		{
			get { return _imbalanceProtection; }
			set { _imbalanceProtection = value;}
		}
		public bool ItNetworkAvailable
		{
			get { return _itNetworkAvailable;}
			set { _itNetworkAvailable = value;}
		}
		public int SubDistributionLimit1
		{
			set { _subDistributionLimit1 = value; }
			get { return _subDistributionLimit1; }
		}
		public int SubDistributionLimit2
		{
			set { _subDistributionLimit2 = value; }
			get { return _subDistributionLimit2; }
		}
		public int SubDistributionLimit3
		{
			set { _subDistributionLimit3 = value; }
			get { return _subDistributionLimit3; }
		}
		public int OperatorSubDistributionLimit1
		{
			set { _operatorSubDistributionLimit1 = value; }
			get { return _operatorSubDistributionLimit1; }
		}
		public int OperatorSubDistributionLimit2
		{
			set { _operatorSubDistributionLimit2 = value; }
			get { return _operatorSubDistributionLimit2; }
		}
		public int OperatorSubDistributionLimit3
		{
			set { _operatorSubDistributionLimit3 = value; }
			get { return _operatorSubDistributionLimit3; }
		}
		public int MinimumCurrent
		{
			get { return _minimumCurrent; }
			set { _minimumCurrent = value;}
		}
		public int MainDistributionLimit1
		{
			get { return _mainDistributionLimit1;}
			set { _mainDistributionLimit1 = value;}
		}
		public int MainDistributionLimit2
		{
			get { return _mainDistributionLimit2;}
			set { _mainDistributionLimit2 = value;}
		}
		public int MainDistributionLimit3
		{
			set { _mainDistributionLimit3 = value; }
			get { return _mainDistributionLimit3; }
		}
		public bool ExternalMeterEnable
		{
			get { return _externalMeterEnable; }
			set { _externalMeterEnable = value; }
		}

		//--------------------------------------------------------------------------
		// Ende Zugriffsmethoden
		//--------------------------------------------------------------------------

		public void SetToDefault()
		{
			// Clears the slave list in place, so a list obtained earlier from SlaveWallboxes is
			// emptied as well.
			_masterWallbox = string.Empty;
			_slaveWallboxes.Clear();
			_meter = string.Empty;
			_groupId = 0;
			_imbalanceProtection = false;
			_itNetworkAvailable = false;
			// Sub and operator limits default to 32 and main limits to 100, a combination that
			// satisfies CheckValues.
			_subDistributionLimit1 = 32;
			_subDistributionLimit2 = 32;
			_subDistributionLimit3 = 32;
			_operatorSubDistributionLimit1 = 32;
			_operatorSubDistributionLimit2 = 32;
			_operatorSubDistributionLimit3 = 32;
			_minimumCurrent = 6;
			_mainDistributionLimit1 = 100;
			_mainDistributionLimit2 = 100;
			_mainDistributionLimit3 = 100;
			_externalMeterEnable = false;
		}

		/// <summary>
		/// Example: main 100, sub 32, operator 40 passes the first rule but fails the second. All
		/// six checks run even after a failure, and the bool result does not say which one broke.
		/// Minimum current, group id and the flags are not checked.
		/// </summary>
		public bool CheckValues()
		{
			bool result = true;

			//Hauptabsicherung größer gleich den Untergruppenlimits
			if (_mainDistributionLimit1 < _subDistributionLimit1)
			{
				result = false;

			}
			
			if (_mainDistributionLimit2 < _subDistributionLimit2)
			{
				result = false;

			}

			if (_mainDistributionLimit3 < _subDistributionLimit3)
			{
				result = false;

			}

			//Untergruppenlimits größer gleich den Betreiberbegrenzungen
			if (_subDistributionLimit1 < _operatorSubDistributionLimit1)
			{
				result = false;

			}

			if (_subDistributionLimit2 < _operatorSubDistributionLimit2)
			{
				result = false;

			}

			if (_subDistributionLimit3 < _operatorSubDistributionLimit3)
			{
				result = false;

			}


			return result;
		}
		
	}

}
