/*
 * Turns a wallbox's transactions into ChargingData rows for display. Both GetChargingData
 * overloads clear the list, ask the wallbox for transactions (with or without a start/stop date
 * range) and build one row per transaction in list order. Rows stay in ChargingDataList until the
 * next call or SetToDefault. If an exception occurs midway, it is logged, the method returns false
 * and the list keeps the rows built so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace Wallbox_Verwaltungs_Tool
{
	class DataSet_ChargingData
	{
		public DataSet_ChargingData()
		{

		}

		private string _wallbox = string.Empty;
		
		private List<ChargingData> _chargingDataList = new List<ChargingData>();

		public string Wallbox
		{
			get => _wallbox;
			set => _wallbox = value;
		}

		public List<ChargingData> ChargingDataList => _chargingDataList;

		public void SetToDefault()
		{
			_wallbox = string.Empty;
			_chargingDataList.Clear();
		}

		//--------------------------------------------------------------------------
		
		public bool GetChargingData(Wallbox wallbox, string startDateString, string stopDateString, string language )
		{
			bool result = false;
			
			try
			{
				// Cleared first, so a failed fetch leaves no rows from an earlier call behind.
				_chargingDataList.Clear();

				List<Wallbox.Transaction> transactionList = new List<Wallbox.Transaction>();

				if (wallbox.GetTransactions(ref transactionList, startDateString, stopDateString))
				{
					// Session numbers are positions in this result, not ids from the wallbox, and
					// restart at 1 on every call.
					int index = 1;

					foreach (Wallbox.Transaction locTransaction in transactionList)
					{
						ChargingData locChargingData = new ChargingData();

						// Start minus end is negative when the session ends after it starts; the
						// custom hh:mm format prints no sign, so 10:00 to 11:30 shows as 01:30.
						// Whole days are dropped, so a 25-hour session shows 01:00. DateTime.Parse
						// reads the strings with the current culture.
						var timeSpan = DateTime.Parse(locTransaction.startTransaction) -
							DateTime.Parse(locTransaction.endTransaction);

						locChargingData.SessionId = index++;

						locChargingData.StartTime = DateTime.Parse(locTransaction.startTransaction).ToString("HH:mm");
						locChargingData.StartDate = DateTime.Parse(locTransaction.startTransaction).ToString("dd.MM.yyyy");
						locChargingData.Duration = timeSpan.ToString(@"hh\:mm");

						// Consumption is divided by 1000 and shown with two decimals, e.g. 7500
						// becomes 7,50 for de and 7.50 for en; any other language falls back to
						// German formatting.
						if (language == "de")
						{
							locChargingData.Energy = (locTransaction.consumption / 1000.0).ToString("F2", new CultureInfo("de-DE"));
						}
						else if (language == "en")
						{
							locChargingData.Energy = (locTransaction.consumption / 1000.0).ToString("F2", new CultureInfo("en-US"));
						}
						else
						{
							locChargingData.Energy = (locTransaction.consumption / 1000.0).ToString("F2", new CultureInfo("de-DE"));
						}
						
						// Sessions without a tag keep the empty TagId and TagName defaults, and no
						// tag name lookup is made.
						if (null != locTransaction.tagId)
						{
							locChargingData.TagId = locTransaction.tagId;
							locChargingData.TagName = wallbox.GetTagName(locTransaction.tagId);
						}
						_chargingDataList.Add(locChargingData);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Logger.Error(ex, "GetChargingData: Error");
			}

			return result;
		}

		/// <summary>
		/// Builds rows the same way as the date-range overload but fetches transactions without a
		/// range; changes to the row building need to be made in both loops.
		/// </summary>
		public bool GetChargingData(Wallbox wallbox, string language)
		{
			bool result = false;

			try
			{
				_chargingDataList.Clear();

				List<Wallbox.Transaction> transactionList = new List<Wallbox.Transaction>();

				if (wallbox.GetTransactions(ref transactionList))
				{
					int index = 1;

					foreach (Wallbox.Transaction locTransaction in transactionList)
					{
						ChargingData locChargingData = new ChargingData();

						var timeSpan = DateTime.Parse(locTransaction.startTransaction) -
						               DateTime.Parse(locTransaction.endTransaction);

						locChargingData.SessionId = index++;

						locChargingData.StartTime = DateTime.Parse(locTransaction.startTransaction).ToString("HH:mm");
						locChargingData.StartDate = DateTime.Parse(locTransaction.startTransaction).ToString("dd.MM.yyyy");
						locChargingData.Duration = timeSpan.ToString(@"hh\:mm");

						if (language == "de")
						{
							locChargingData.Energy = (locTransaction.consumption / 1000.0).ToString("F2", new CultureInfo("de-DE"));
						}
						else if (language == "en")
						{
							locChargingData.Energy = (locTransaction.consumption / 1000.0).ToString("F2", new CultureInfo("en-US"));
						}
						else
						{
							locChargingData.Energy = (locTransaction.consumption / 1000.0).ToString("F2", new CultureInfo("de-DE"));
						}

						if (null != locTransaction.tagId)
						{
							locChargingData.TagId = locTransaction.tagId;
							locChargingData.TagName = wallbox.GetTagName(locTransaction.tagId);
						}
						_chargingDataList.Add(locChargingData);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Logger.Error(ex, "GetChargingData: Error");
			}

			return result;
		}
	}
}
