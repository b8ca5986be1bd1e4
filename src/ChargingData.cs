/*
 * Holds one charging session as display-ready values: a running session number plus start date,
 * start time, duration, energy, tag id and tag name, all kept as already formatted strings that
 * start empty rather than null.
 */
namespace Wallbox_Verwaltungs_Tool
{
	public class ChargingData
	{
		private int sessionId;
		
		private string startDate = string.Empty;
		private string startTime = string.Empty;
		private string duration = string.Empty;
		private string energy = string.Empty;
		private string tagId = string.Empty;
		private string tagName = string.Empty;



	
		public int SessionId
		{
			get => sessionId;
			set => sessionId = value;
		}

		public string StartDate
		{
			get => startDate;
			set => startDate = value;
		}

		public string StartTime
		{
			get => startTime;
			set => startTime = value;
		}
		public string Duration
		{
			get => duration;
			set => duration = value;
		}

		public string Energy
		{
			get => energy;
			set => energy = value;
		}

		public string TagId
		{
			get => tagId;
			set => tagId = value;
		}


		/// <summary>
		/// Only filled together with TagId, and only when the transaction carries a tag id;
		/// otherwise both stay empty.
		/// </summary>
		public string TagName
		{
			get => tagName;
			set => tagName = value;
		}
	}
}
