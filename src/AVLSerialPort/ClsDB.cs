using System;

namespace AVLSerialPort
{
	/// <summary>
	/// Holds the connection string of record.mdb.
	/// </summary>
	public class ClsDB
	{
		protected string m_strConnection;

		public ClsDB(string strConnection)
		{
			m_strConnection = strConnection;
		}
	}
}
