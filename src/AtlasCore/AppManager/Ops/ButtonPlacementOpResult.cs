/*
 * Button placement results; Canceled and Failed share 0, so they compare equal.
 */
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.AseAction;
using PelteMex.AppManager;

namespace PelteMex.AtlasCore.AppManager.Ops
{
	public enum ButtonPlacementOpResult
	{
		Canceled	=	0,
		Failed		=	0,
		AddTo		=	1,
		Replace		=	2,
		AddToHandled =	3
	}
}
