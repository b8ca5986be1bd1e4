namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// The kinds of file the save and load dialogs offer; each picks its folder and extension.
    /// </summary>
    public enum FileFormat
    {
        ChargingDataPdf,
        ChargingDataCsv,
        ConfigurationData,
        ExportConfigurationData,
        PresetDataDlm,
        PresetDataSolarDlm,
        PresetDataExt,
        WhitelistData
    }
}
