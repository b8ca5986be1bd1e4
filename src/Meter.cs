using System;
using System.Collections.Generic;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// An external energy meter of the park, reached over Modbus TCP at IpAddress and Port. It is
    /// stored by System.Text.Json inside ChargingParkConfiguration, so every property has a public
    /// getter and setter. The wallbox learns its model through ConfigSecond_meter and its location
    /// through DlmExternalMeterLocation_dlm; the wallbox never reports these back.
    /// </summary>
    class Meter
    {
        /// <summary>
        /// Model names offered to the user, in the order of the list.
        /// </summary>
        private static readonly string[] _modelNames =
        {
            "Modbus TCP meter",
            "Modbus TCP meter bidirectional",
            "SunSpec meter"
        };

        /// <summary>
        /// ConfigSecond_meter code of each model in _modelNames. Code 3 means "no external meter"
        /// and belongs to no model.
        /// </summary>
        private static readonly int[] _modelCodes = { 0, 1, 2 };

        /// <summary>
        /// Whether each model in _modelNames measures the power flow in both directions, which the
        /// solar DLM needs to see surplus energy.
        /// </summary>
        private static readonly bool[] _modelSolarSupport = { false, true, true };

        /// <summary>
        /// Stored location values; their index is the DlmExternalMeterLocation_dlm code.
        /// </summary>
        private static readonly string[] _locationNames = { "Grid", "External load", "Renewable production" };

        /// <summary>
        /// Translation keys of the locations, in the order of _locationNames.
        /// </summary>
        private static readonly string[] _locationKeys = { "MeterLocationGrid", "MeterLocationExternalLoad", "MeterLocationRenewableProduction" };

        /// <summary>
        /// Identifies the meter in the configuration and in the UI tags, so it contains no space.
        /// SetValues builds it from the IP address and port; it does not follow later changes of
        /// either.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string IpAddress { get; set; } = string.Empty;

        /// <summary>
        /// Kept as text; it is written unquoted, as a number, into the wallbox request.
        /// </summary>
        public string Port { get; set; } = string.Empty;

        /// <summary>
        /// One of the names from GetAllModels.
        /// </summary>
        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// "Grid", "External load" or "Renewable production".
        /// </summary>
        public string Location { get; set; } = string.Empty;

        /// <summary>
        /// True when the model can serve the solar DLM. Set by SetValues from the model.
        /// </summary>
        public bool SolarSupport { get; set; }

        public Meter()
        {

        }

        /// <summary>
        /// Names of all models, offered in the model selection.
        /// </summary>
        public List<string> GetAllModels()
        {
            return new List<string>(_modelNames);
        }

        /// <summary>
        /// Translation keys of all locations. The translated texts are offered in the location
        /// selection and mapped back to "Grid", "External load" and "Renewable production" by the
        /// caller.
        /// </summary>
        public string[] GetAllLocations()
        {
            return (string[])_locationKeys.Clone();
        }

        /// <summary>
        /// Sets address, port, model and location. The name becomes "ip:port", and SolarSupport
        /// follows the model.
        /// </summary>
        public void SetValues(string ipAddress, string port, string model, string location)
        {
            IpAddress = ipAddress;
            Port = port;
            Model = model;
            Location = location;
            Name = ipAddress + ":" + port;

            int index = Array.IndexOf(_modelNames, model);
            SolarSupport = index >= 0 && _modelSolarSupport[index];
        }

        /// <summary>
        /// Writes the ConfigSecond_meter code of the model to code and returns true. For an
        /// unknown model it returns false and leaves code unchanged.
        /// </summary>
        public bool GetModelValue(string model, ref int code)
        {
            int index = Array.IndexOf(_modelNames, model);
            if (index < 0)
            {
                return false;
            }

            code = _modelCodes[index];
            return true;
        }

        /// <summary>
        /// Writes the DlmExternalMeterLocation_dlm code of the location (Grid 0, External load 1,
        /// Renewable production 2) to code and returns true. For an unknown location it returns
        /// false and leaves code unchanged.
        /// </summary>
        public bool GetLocationValue(string location, ref int code)
        {
            int index = Array.IndexOf(_locationNames, location);
            if (index < 0)
            {
                return false;
            }

            code = index;
            return true;
        }
    }
}
