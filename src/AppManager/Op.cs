/*
 * Base op tied to a DesignMode owner; unless overridden, its name is empty and Execute cancels.
 */
using System.Windows.Forms;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
public abstract class Op
{
	protected DesignMode _owner;
	/// <summary>
	/// Private so subclasses must supply an owner.
	/// </summary>
	private Op() {}

	protected Op(DesignMode owner)
	{
		_owner = owner;
	}
	
	public virtual string Name {get {return "";}}

	public virtual OpResult Execute()
	{
		return OpResult.Cancel;
	}
}

}
