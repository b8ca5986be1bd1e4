/*
 * Holds one editable settings record with wallbox and meter names, two flags, numbered main,
 * sub-distribution and operator sub-distribution limits, a minimum current and two mode texts.
 * Unlike the external-input record, these fields have no initializers. The ints start at 0 and the
 * texts start empty until SetToDefault runs, so callers that want defaults must call it after
 * construction. SetToDefault fills the two mode fields from the nested constant structs.
 * CheckValues validates the order of the three limit kinds for each number.
 */
namespace Wallbox_Verwaltungs_Tool
{
    internal class DataSet_SolarDlm
    {

        /// <summary>
        /// String pairs named after the two bool options; this class never converts between them
        /// and the bool fields.
        /// </summary>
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

        /// <summary>
        /// Values for PhaseSwitchingMode. SetToDefault uses NoPhaseSwitching, and the setter
        /// accepts any string, including ones not listed here.
        /// </summary>
        public struct PhaseSwitchingString
        {
            public const string NoPhaseSwitching = "No phase switching";
            public const string SempPhaseSwitching = "Semp 1/3-phase switching";
            public const string DlmThreePhaseSwitching = "1/3-phase switching";
        }



        /// <summary>
        /// Values for SolarChargingMode. SetToDefault uses DlmStandard, and, as with the phase
        /// texts, nothing here restricts the field to these five.
        /// </summary>
        public struct SolarChargingModeString
        {
            public const string DlmStandard = "DLM standard";
            public const string PvSurplus = "PV surplus";
            public const string PvSurplusPhaseSwitch = "PV surplus with 1ph/3ph switch";
            public const string PvSurplusGridSupport = "PV surplus + grid support";
            public const string PvSurplusGridSupportPhaseSwitch = "PV surplus + grid support with 1ph/3ph switch";
        }

        private bool _imbalanceProtection;
        private bool _itNetworkAvailable;

        /// <summary>
        /// All limit ints read 0 until SetToDefault runs, and with all zeros CheckValues returns
        /// true because every comparison is between equal values.
        /// </summary>
        private int _subDistributionLimit1 ;
        private int _subDistributionLimit2 ;
        private int _subDistributionLimit3 ;
        private int _operatorSubDistributionLimit1 ;
        private int _operatorSubDistributionLimit2 ;
        private int _operatorSubDistributionLimit3 ;
        private int _minimumCurrent;
        private int _mainDistributionLimit1;
        private int _mainDistributionLimit2;
        private int _mainDistributionLimit3;
         
        private string _wallbox = string.Empty;
        private string _meter = string.Empty;
 
        private string _phaseSwitchingMode = string.Empty;
        private string _solarChargingMode = string.Empty;

        public DataSet_SolarDlm()
        {
        }

        public string Wallbox { get => _wallbox; set => _wallbox = value; }
        public string Meter { get => _meter; set => _meter = value; }
         public bool ImbalanceProtection { get => _imbalanceProtection; set => _imbalanceProtection = value; }
        public bool ItNetworkAvailable { get => _itNetworkAvailable; set => _itNetworkAvailable = value; }

        public int SubDistributionLimit1 { get => _subDistributionLimit1; set => _subDistributionLimit1 = value; }
        public int SubDistributionLimit2 { get => _subDistributionLimit2; set => _subDistributionLimit2 = value; }
        public int SubDistributionLimit3 { get => _subDistributionLimit3; set => _subDistributionLimit3 = value; }
        public int OperatorSubDistributionLimit1 { get => _operatorSubDistributionLimit1; set => _operatorSubDistributionLimit1 = value; }
        public int OperatorSubDistributionLimit2 { get => _operatorSubDistributionLimit2; set => _operatorSubDistributionLimit2 = value; }
        public int OperatorSubDistributionLimit3 { get => _operatorSubDistributionLimit3; set => _operatorSubDistributionLimit3 = value; }
        public int MinimumCurrent { get => _minimumCurrent; set => _minimumCurrent = value; }
        public int MainDistributionLimit1 { get => _mainDistributionLimit1; set => _mainDistributionLimit1 = value; }
        public int MainDistributionLimit2 { get => _mainDistributionLimit2; set => _mainDistributionLimit2 = value; }
        public int MainDistributionLimit3 { get => _mainDistributionLimit3; set => _mainDistributionLimit3 = value; }
        public string PhaseSwitchingMode { get => _phaseSwitchingMode; set => _phaseSwitchingMode = value; }
 
        public string SolarChargingMode { get => _solarChargingMode; set => _solarChargingMode = value; }


        /// <summary>
        /// Sets main limits to 63, sub-distribution and operator limits to 16 and the minimum to 6.
        /// This combination passes CheckValues, since 63 &gt;= 16 &gt;= 16 for each number.
        /// </summary>
        public void SetToDefault()
        {
            _wallbox = string.Empty;
            _meter = string.Empty;
            _imbalanceProtection = false;
            _itNetworkAvailable = false;
            _subDistributionLimit1 = 16;
            _subDistributionLimit2 = 16;
            _subDistributionLimit3 = 16;
            _operatorSubDistributionLimit1 = 16;
            _operatorSubDistributionLimit2 = 16;
            _operatorSubDistributionLimit3 = 16;
            _minimumCurrent = 6;
            _mainDistributionLimit1 = 63;
            _mainDistributionLimit2 = 63;
            _mainDistributionLimit3 = 63;
            _phaseSwitchingMode = PhaseSwitchingString.NoPhaseSwitching;
            _solarChargingMode = SolarChargingModeString.DlmStandard;
        }

        /// <summary>
        /// Returns false if, for any number, the main limit is below the sub-distribution limit or
        /// the sub-distribution limit is below the operator limit. So main 63, sub 16 and operator
        /// 16 passes, while main 10 with sub 16 fails. Equal values pass, and all six checks run
        /// before the result is returned.
        /// </summary>
        public bool CheckValues()
        {
            bool valuesOK = true;

            if (_mainDistributionLimit1 < _subDistributionLimit1)
            {
                valuesOK = false;
            }
            if (_mainDistributionLimit2 < _subDistributionLimit2)
            {
                valuesOK = false;
            }
            if (_mainDistributionLimit3 < _subDistributionLimit3)
            {
                valuesOK = false;
            }
            // The second rule is the same as in the external-input record: operator limits may not
            // exceed sub-distribution limits.
            if ( _subDistributionLimit1 < _operatorSubDistributionLimit1)
            {
                valuesOK = false;
            }
            if ( _subDistributionLimit2 < _operatorSubDistributionLimit2)
            {
                valuesOK = false;
            }
            if ( _subDistributionLimit3 < _operatorSubDistributionLimit3)
            {
                valuesOK = false;
            }

            return valuesOK;
        }
    }
}
