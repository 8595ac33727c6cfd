/*
 * Pairs a FrameworkElement with a TransformInfo holding position, size, scale and rotation, and
 * exposes those values as flat properties. Every public constructor rejects a null element. The
 * rectangle constructors build a fresh TransformInfo, while the TransformInfo constructor stores
 * the given object itself, so later setter calls change the caller's instance too. GetInvalid
 * wraps an element in a default TransformInfo and flags it IsInvalid.
 */
using System;
using System.Windows;
using Talsara.Animations;
using Talsara.Animations.Animations;

namespace Talsara.Animations.Tools
{
	public class PositionInTemplate
	{
		/// <summary>
		/// The Rect is built before the chained constructor runs, so a negative width or height
		/// makes Rect throw ArgumentException even before the null element check.
		/// </summary>
		public PositionInTemplate(FrameworkElement element, double x, double y, double width, double height,
			double scale = 1, double orientation = 0) : this(element, new Rect(x, y, width, height), scale,
				orientation)
		{
		}

		public PositionInTemplate(FrameworkElement element, Rect area, double scale = 1, double orientation = 0)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			TransformInfo = new TransformInfo
			{
				Position = new Vector(area.Location.X, area.Location.Y),
				Size = new Vector(area.Size.Width, area.Size.Height),
				Scale = scale,
				Rotation = orientation,
			};
			Element = element;
		}

		public PositionInTemplate(FrameworkElement element, TransformInfo transformInfo)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (transformInfo == null)
				throw new ArgumentNullException("transformInfo");

			TransformInfo = transformInfo;
			Element = element;
		}

		/// <summary>
		/// Only GetInvalid uses this constructor; it gives the element an empty TransformInfo.
		/// </summary>
		private PositionInTemplate(FrameworkElement element)
			: this(element, new TransformInfo())
		{
		}

		public TransformInfo TransformInfo { get; private set; }

		public FrameworkElement Element { get; private set; }


		public bool IsInvalid { get; set; }

		public double X { get { return TransformInfo.X; } }

		public Vector Position
		{
			get
			{
				return TransformInfo.Position;
			}
			set
			{
				if (TransformInfo == null)
					throw new InvalidOperationException("Cannot set Position, because there´s no internal TransformInfo!");
				TransformInfo.Position = value;
			}
		}

		public Vector Size
		{
			get { return TransformInfo.Size; }
			set { TransformInfo.Size = value; }
		}

		public Vector Center
		{
			// Center is half the size past the top-left corner. For example, Position (10,20) with
			// Size (100,50) gives (60,45).
			get { return Position + Size / 2; }
		}

		public double Y { get { return TransformInfo.Y; } }

		public double Width
		{
			get
			{
				return TransformInfo.Width;
			}
			set
			{
				if (TransformInfo == null)
					throw new InvalidOperationException("Cannot set Width, because there´s no internal TransformInfo!");
				// Size is replaced as a whole vector, with the current height kept, so only the X
				// component changes.
				TransformInfo.Size = new Vector(value, TransformInfo.Size.Y);
			}
		}

		public double Height
		{
			get
			{
				return TransformInfo.Height;
			}
			set
			{
				if (TransformInfo == null)
					throw new InvalidOperationException("Cannot set Height, because there´s no internal TransformInfo!");
				// The current width is kept here, mirroring the Width setter.
				TransformInfo.Size = new Vector(TransformInfo.Size.X, value);
			}
		}

		public double Orientation
		{
			get
			{
				return TransformInfo.Rotation;
			}
			set
			{
				if (TransformInfo == null)
					throw new InvalidOperationException("Cannot set Orientation, because there´s no internal TransformInfo!");
				TransformInfo.Rotation = value;
			}
		}

		public double Scale
		{
			get
			{
				return TransformInfo.Scale;
			}
			set
			{
				if (TransformInfo == null)
					throw new InvalidOperationException("Cannot set Scale, because there´s no internal TransformInfo!");
				TransformInfo.Scale = value;
			}
		}

		public static PositionInTemplate GetInvalid(FrameworkElement element)
		{

			// The object initializer sets IsInvalid after construction, so every public
			// constructor leaves it false.
			return new PositionInTemplate(element)
			{
				IsInvalid = true
			};
		}
	}
}
