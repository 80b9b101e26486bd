using System;

namespace PelteMex.Interfaces
{
	/// <summary>
	/// Dispose is declared directly, without IDisposable, so a using block cannot take an
	/// ISplashScreen.
	/// </summary>
	public interface ISplashScreen
	{
		string Version { get; set; }
		string Copyright { get; set; }
	
		/// <summary>
		/// Updates the status text shown on the splash screen.
		/// </summary>
		void UpdateStatus(string status);

		void Show();

		void Close();

		void Dispose();
	}
}
