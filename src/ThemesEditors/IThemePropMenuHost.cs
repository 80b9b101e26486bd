/*
 * Lets a theme property menu close itself and report a selected item's id and value.
 */
namespace PelteMex.ThemesEditors
{
	public interface IThemePropMenuHost
	{
		void CloseMenu();

		void OnItemSelected(int Id, object value);
	}
}
