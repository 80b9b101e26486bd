using System;

namespace PelteMex.Core
{
	/// <summary>
	/// How Common.ResizeImage and the symbol references fit an image into a width and height.
	/// Without KeepAspect the image is stretched to fill the box; with it the image keeps its
	/// proportions and is centred, unless SizeToAspectRect shrinks the box to the image.
	/// </summary>
	[Flags]
	public enum ImgSizeFlags
	{
		None				= 0,
		KeepAspect			= 0x01,
		SizeToAspectRect	= 0x02,
		Smooth				= 0x04,
		ExtraSmooth			= 0x08,
		ShrinkOnly			= 0x10,
		Upsize				= 0x20,
		ReduceSizesToFit	= 0x40,
		PreservePixelDimensions = 0x80,
		OverrideNativeSize	= 0x100,
		UsePreferredWidthHeight = 0x200,
		SuppressHighRes		= 0x400,

		// other names for the same fits
		Stretch				= None,
		FillEntire			= None,
		Scale				= KeepAspect,
		KeepAR				= KeepAspect,
		KeepAspectRatio		= KeepAspect,
		PreserveAspect		= KeepAspect,
		PreserveAspectRatio	= KeepAspect,
		MaintainAspectRatio	= KeepAspect,
		ConstrainToProds	= KeepAspect,
		Contain				= KeepAspect,
		Pad					= KeepAspect,
		CenterImage			= KeepAspect
	}
}
