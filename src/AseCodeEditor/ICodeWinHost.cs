using System.Drawing;

using PelteMex.AseCodeGenerator;

namespace PelteMex.AseCodeEditor
{
	public enum CodeWinHostResult
	{
		Cancel		= 0,
		OK			= 1,
		OkNext		= 2,
		OkPrev		= 3,
		CancelNext	= 4,
		CancelPrev	= 5,
		/// <summary>
		/// Pending means the edit has not finished yet.
		/// </summary>
		Pending		= 6,
		/// <summary>
		/// The names the designer's host gives: Done is an OK that needs no further step, None a
		/// cancel, GoToNext and GoToPrev an OK moving on to the next or previous parameter.
		/// </summary>
		Done		= OK,
		None		= Cancel,
		GoToNext	= OkNext,
		GoToPrev	= OkPrev
	}

	public interface ICodeWinHost : PelteMex.WinControls.IControlHost
	{
		void	SetFont(Font font);
		void	NotifyMsg(string title, string msg);
		/// <summary>
		/// The result reports how editing ended, including moves to the next or previous parameter.
		/// </summary>
		string	DisplayEditor(CodeParamChunk param, int x, int y, out CodeWinHostResult res);
		string	DisplayBrowser(CodeParamChunk param, int x, int y, out CodeWinHostResult res);
	}
}
