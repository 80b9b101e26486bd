using System;

namespace PelteMex.AseActions
{
	public class AseActionGroup
	{
	}
}
