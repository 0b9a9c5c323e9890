/*
 * Base terminal that keeps address, port and a connected flag; Connect rejects a second connect or
 * an empty address before calling the ConnectInternal override, and Disconnect is a no-op when not
 * connected. The base user operations throw NotImplementedException unless a subclass overrides
 * them.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;

namespace BRIDETOR.BiometricCom.Biometric
{
	public class Terminal
	{
		private bool isConnected;

		public Terminal()
		{
			isConnected = false;
			IPAddress = string.Empty;
			Port = 0;
		}

		public string IPAddress { get; set; }
		public int Port { get; set; }

		public bool IsConnected
		{
			get { return isConnected; }
		}

		public bool Connect()
		{
			if (IsConnected)
				throw new ApplicationException(string.Format("Already connected to terminal on address {0}:{1}.", IPAddress, Port));

			if (String.IsNullOrEmpty(IPAddress))
				throw new ApplicationException("Terminal IP address not specified.");

			// A ConnectInternal that throws leaves the flag false.
			isConnected = ConnectInternal();
			return isConnected;
		}

		protected virtual bool ConnectInternal()
		{
			throw new NotImplementedException();
		}

		public void Disconnect()
		{
			if (!IsConnected)
				return;

			DisconnectInternal();
			isConnected = false;
		}

		protected virtual void DisconnectInternal()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Table operations call this first so they never run without a connection.
		/// </summary>
		protected void CheckConnection()
		{
			if (!IsConnected)
				throw new ApplicationException("Terminal is not connected. Use Connect() method.");
		}

		public virtual UserList ReadUserList()
		{
			throw new NotImplementedException();
		}

		public virtual bool CreateUser(User user)
		{
			throw new NotImplementedException();
		}

		public virtual bool UpdateUser(User user)
		{
			throw new NotImplementedException();
		}

		public virtual bool DeleteUser(int userId)
		{
			throw new NotImplementedException();
		}
	}
}
