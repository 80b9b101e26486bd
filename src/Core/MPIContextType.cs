namespace PelteMex.Core
{
	/// <summary>
	/// How the speech engine reads a piece of text, such as a date, a number or an address. The
	/// values run from 0 in the order of SpeechStyle's name and abbreviation lists.
	/// </summary>
	public enum MPIContextType
	{
		None,
		Date_MDY,
		Date_DMY,
		Date_YMD,
		Date_YM,
		Date_MY,
		Date_DM,
		Date_MD,
		Year,
		Time,
		Number_cardinal,
		Number_digit,
		Number_fraction,
		Number_decimal,
		Phone_number,
		Currency,
		Web_url,
		E_mail_address,
		Address
	}
}
