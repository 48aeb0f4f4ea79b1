using System;

namespace nVe.DataServices
{
	/// <summary>
	/// Gives the welcome tab its data.
	/// </summary>
	public interface IDataService
	{
		void GetData(Action<DataItem, Exception> callback);
	}

	public class DataItem
	{
		public DataItem(string title)
		{
			Title = title;
		}

		public string Title { get; private set; }
	}

	public class DataService : IDataService
	{
		public void GetData(Action<DataItem, Exception> callback)
		{
			callback(new DataItem("Welcome to nVe"), null);
		}
	}
}
