/*
 * Holds one editable settings record for a wallbox's external input: an enable flag, a polarity
 * flag, a limited current, a minimum current and three pairs of sub-distribution limits. The field
 * initializers and SetToDefault give the same values, so a new instance already starts at its
 * defaults. CheckValues is the only validation, and it compares each operator limit with the
 * sub-distribution limit of the same number.
 */
namespace Wallbox_Verwaltungs_Tool
{
    internal class DataSet_ExternalInput
    {
        /// <summary>
        /// Display texts for the two enable states; nothing in this class converts between them and
        /// the bool field.
        /// </summary>
        public struct ExternalInput1EnableString
        {
            public const string Off = "Off";
            public const string On = "On";
        }

        public struct ExternalInput1PolarityString
        {
            public const string ActiveHigh = "Active high";
            public const string ActiveLow = "Active low";

        }

        /// <summary>
        /// Left at the bool default false, which is also the value SetToDefault sets.
        /// </summary>
        private bool _externalInput1Polarity;
        private string _wallbox = string.Empty;
        private bool _externalInput1Enable = true;
        private int _limitedCurrent = 6;


        private int _subDistributionLimit1 = 16;
        private int _subDistributionLimit2 = 16;
        private int _subDistributionLimit3 = 16;
        private int _operatorSubDistributionLimit1 = 16;
        private int _operatorSubDistributionLimit2 = 16;
        private int _operatorSubDistributionLimit3 = 16;
        private int _minimumCurrent = 6;

        public DataSet_ExternalInput()
        {
        }

        public string Wallbox { get => _wallbox; set => _wallbox = value; }
        public bool ExternalInput1Enable { get => _externalInput1Enable; set => _externalInput1Enable = value; }
        public bool ExternalInput1Polarity { get => _externalInput1Polarity; set => _externalInput1Polarity = value; }
        public int LimitedCurrent { get => _limitedCurrent; set => _limitedCurrent = value; }

        public int SubDistributionLimit1 { get => _subDistributionLimit1; set => _subDistributionLimit1 = value; }
        public int SubDistributionLimit2 { get => _subDistributionLimit2; set => _subDistributionLimit2 = value; }
        public int SubDistributionLimit3 { get => _subDistributionLimit3; set => _subDistributionLimit3 = value; }
        public int OperatorSubDistributionLimit1 { get => _operatorSubDistributionLimit1; set => _operatorSubDistributionLimit1 = value; }
        public int OperatorSubDistributionLimit2 { get => _operatorSubDistributionLimit2; set => _operatorSubDistributionLimit2 = value; }
        public int OperatorSubDistributionLimit3 { get => _operatorSubDistributionLimit3; set => _operatorSubDistributionLimit3 = value; }
        public int MinimumCurrent { get => _minimumCurrent; set => _minimumCurrent = value; }



        /// <summary>
        /// Restores every field to the same values its initializers give, so calling it on a new
        /// instance changes nothing.
        /// </summary>
        public void SetToDefault()
        {
            _wallbox = string.Empty;
            _externalInput1Enable = true;
            _externalInput1Polarity = false;
            _limitedCurrent = 6;
            _subDistributionLimit1 = 16;
            _subDistributionLimit2 = 16;
            _subDistributionLimit3 = 16;
            _operatorSubDistributionLimit1 = 16;
            _operatorSubDistributionLimit2 = 16;
            _operatorSubDistributionLimit3 = 16;
            _minimumCurrent = 6;
        }

        /// <summary>
        /// Returns false when any operator sub-distribution limit is larger than the
        /// sub-distribution limit with the same number. Equal values pass, so the defaults 16 and
        /// 16 pass, while 16 and 20 fail. All three checks run without stopping early, and the
        /// currents and flags are not checked.
        /// </summary>
        public bool CheckValues()
        {
            bool valuesOK = true;

            if (_subDistributionLimit1 < _operatorSubDistributionLimit1)
            {
                valuesOK = false;
            }
            if (_subDistributionLimit2 < _operatorSubDistributionLimit2)
            {
                valuesOK = false;
            }
            if (_subDistributionLimit3 < _operatorSubDistributionLimit3)
            {
                valuesOK = false;
            }

            return valuesOK;
        }
    }
}
