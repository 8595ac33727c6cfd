/*
 * Converts WPF storyboard timelines into CompositionTargetRendering animation objects, each built
 * from a setter delegate, an absolute start time, a from value, a to value, a duration and an
 * easing function or null. Each timeline goes through a type dispatcher to one of five typed
 * converters. Each converter finds the animated object, walks the target property path by
 * reflection down to the innermost object and its PropertyInfo, and reads the start value from
 * that property when the timeline does not supply one. Key-frame timelines are reduced to one
 * segment, and more than two key frames throws NotSupportedException. Timelines that cannot be
 * resolved yield null and are dropped by the collection overload.
 */
namespace Talsara.Animations.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Media3D;
	using Talsara.Animations.Animations;
	using System.Linq;
	using System.Reflection;
	using System.Collections;
	using System.Globalization;

	public static class CtrAnimationConverter
	{
		/// <summary>
		/// ToArray runs every conversion immediately, so a NotSupportedException from any timeline
		/// is thrown here and not during later enumeration. The Where drops the nulls that mark
		/// unsupported or unresolvable timelines.
		/// </summary>
		internal static IEnumerable<ICompositionTargetRenderingAnimation> Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, IEnumerable<Timeline> oTimelineCollection)
		{
			return
				oTimelineCollection
					.Select(oAnimation => Convert(oContainingObject, oStoryboardStartTime, oAnimation))
					.Where(oCtrAnimation => oCtrAnimation != null)
					.ToArray();
		}

		/// <summary>
		/// The `as` casts hand null to every overload except the one matching the runtime type, and
		/// those overloads return null at once, so only the matching converter does any work.
		/// Timeline types other than these five give null.
		/// </summary>
		private static ICompositionTargetRenderingAnimation Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, Timeline oAnimation)
		{
			if (oAnimation == null)
			{
				return null;
			}

			ICompositionTargetRenderingAnimation oCtrAnimation = Convert(oContainingObject, oStoryboardStartTime, oAnimation as DoubleAnimation);

			if (oCtrAnimation != null)
			{
				return oCtrAnimation;
			}

			oCtrAnimation = Convert(oContainingObject, oStoryboardStartTime, oAnimation as DoubleAnimationUsingKeyFrames);

			if (oCtrAnimation != null)
			{
				return oCtrAnimation;
			}

			oCtrAnimation = Convert(oContainingObject, oStoryboardStartTime, oAnimation as Rotation3DAnimationUsingKeyFrames);

			if (oCtrAnimation != null)
			{
				return oCtrAnimation;
			}

			oCtrAnimation = Convert(oContainingObject, oStoryboardStartTime, oAnimation as ColorAnimationUsingKeyFrames);

			if (oCtrAnimation != null)
			{
				return oCtrAnimation;
			}

			oCtrAnimation = Convert(oContainingObject, oStoryboardStartTime, oAnimation as ObjectAnimationUsingKeyFrames);

			if (oCtrAnimation != null)
			{
				return oCtrAnimation;
			}

			return null;
		}

		private static ICompositionTargetRenderingAnimation Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, DoubleAnimation oAnimation)
		{
			// Without To there is no end value, so the timeline is skipped.
			if (oAnimation?.To == null)
			{
				return null;
			}

			PropertyPath oTargetProperty = Storyboard.GetTargetProperty(oAnimation);
			object oTarget = GetTarget(oContainingObject, oAnimation);

			if (oTarget != null && oTargetProperty != null)
			{
				PropertyInfo oProperty = GetProperty(ref oTarget, oTargetProperty);

				if (oProperty != null)
				{
					// Without From, the start value is the property's value read now, at
					// conversion time, not when the animation begins. The unboxing cast requires
					// the property to hold a double, and a property without a public getter starts
					// from 0.
					double dFrom = 0;

					if (oAnimation.From != null)
					{
						dFrom = oAnimation.From.Value;
					}
					else
					{
						MethodInfo oGetter = oProperty.GetGetMethod();

						if (oGetter != null)
						{
							dFrom = (double)oGetter.Invoke(oTarget, null);
						}
					}

					MethodInfo oSetter = oProperty.GetSetMethod();

					if (oSetter != null)
					{
						// The lambda captures oTarget after GetProperty has moved it to the
						// innermost object on the path, so values are written to that object. A
						// Duration without a TimeSpan, such as Automatic or Forever, becomes a
						// zero duration.
						return new CompositionTargetRenderingDoubleAnimation(
							oValue => oSetter.Invoke(oTarget, new object[] { oValue }),
							oStoryboardStartTime,
							dFrom,
							oAnimation.To.Value,
							oAnimation.Duration.HasTimeSpan ? oAnimation.Duration.TimeSpan : new TimeSpan(),
							oAnimation.EasingFunction);
					}
				}
			}

			return null;
		}

		private static ICompositionTargetRenderingAnimation Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, DoubleAnimationUsingKeyFrames oAnimation)
		{
			if (oAnimation == null)
			{
				return null;
			}

			// Empty key-frame collections are skipped before any target lookup.
			if (oAnimation.KeyFrames.Count == 0)
			{
				return null;
			}

			PropertyPath oTargetProperty = Storyboard.GetTargetProperty(oAnimation);
			object oTarget = GetTarget(oContainingObject, oAnimation);

			if (oTarget != null && oTargetProperty != null)
			{
				PropertyInfo oProperty = GetProperty(ref oTarget, oTargetProperty);

				if (oProperty != null)
				{
					double dFromValue = 0;
					double dToValue = 0;
					Duration oDuration = new Duration();
					int iFrameIndex = -1;
					DateTime oStartTime = oStoryboardStartTime;

					// With one frame, the segment runs from the property's current value to the
					// frame value, starting at the storyboard start and lasting until the frame's
					// key time. With two frames, it runs between the two frame values and starts
					// at the first key time. For key times of 200 ms and 700 ms, the start is
					// shifted by 200 ms and the duration is 500 ms.
					if (oAnimation.KeyFrames.Count == 1)
					{
						MethodInfo oGetter = oProperty.GetGetMethod();

						if (oGetter != null)
						{
							dFromValue = (double)oGetter.Invoke(oTarget, null);
						}

						dToValue = oAnimation.KeyFrames[0].Value;
						oDuration = TimeSpan.FromMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
						iFrameIndex = 0;
					}
					else if (oAnimation.KeyFrames.Count == 2)
					{
						oStartTime = oStoryboardStartTime.AddMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));

						dFromValue = oAnimation.KeyFrames[0].Value;
						dToValue = oAnimation.KeyFrames[1].Value;
						oDuration = TimeSpan.FromMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[1].KeyTime) - GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
						iFrameIndex = 1;
					}
					else if (oAnimation.KeyFrames.Count > 2)
					{
						throw new NotSupportedException("DoubleAnimationUsingKeyFrames with more than two KeyFrames are not supported.");
					}

					IEasingFunction oEasingFunction = null;

					// The easing comes from the frame that ends the segment, at index 0 or 1. A
					// non-easing frame type leaves it null.
					if (iFrameIndex >= 0 && oAnimation.KeyFrames[iFrameIndex] is EasingDoubleKeyFrame oEasingKeyFrame)
					{
						oEasingFunction = oEasingKeyFrame.EasingFunction;
					}

					MethodInfo oSetter = oProperty.GetSetMethod();

					if (oSetter != null)
					{
						return
							new CompositionTargetRenderingDoubleAnimation(
								oValue => oSetter.Invoke(oTarget, new object[] { oValue }),
								oStartTime,
								dFromValue,
								dToValue,
								oDuration.HasTimeSpan ? oDuration.TimeSpan : new TimeSpan(),
								oEasingFunction);
					}
				}
			}

			return null;
		}

		private static ICompositionTargetRenderingAnimation Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, Rotation3DAnimationUsingKeyFrames oAnimation)
		{
			if (oAnimation == null)
			{
				return null;
			}

			PropertyPath oTargetProperty = Storyboard.GetTargetProperty(oAnimation);
			object oTarget = GetTarget(oContainingObject, oAnimation);

			if (oTarget != null && oTargetProperty != null)
			{
				PropertyInfo oProperty = GetProperty(ref oTarget, oTargetProperty);

				if (oProperty != null)
				{
					AxisAngleRotation3D oFrom = new AxisAngleRotation3D();
					AxisAngleRotation3D oTo = new AxisAngleRotation3D();
					Duration oDuration = new Duration();
					int iFrameIndex = -1;
					DateTime oStartTime = oStoryboardStartTime;

					// Every frame value that is used must be an AxisAngleRotation3D, or the
					// timeline is skipped. With no key frames, no branch runs, iFrameIndex stays
					// -1, no easing is read, and from and to stay the default rotations created
					// above.
					if (oAnimation.KeyFrames.Count == 1)
					{
						if (!(oAnimation.KeyFrames[0].Value is AxisAngleRotation3D))
						{
							return null;
						}

						MethodInfo oGetter = oProperty.GetGetMethod();

						if (oGetter != null)
						{
							// If the property holds another Rotation3D type or null, the `as` cast
							// leaves the start rotation null.
							oFrom = oGetter.Invoke(oTarget, null) as AxisAngleRotation3D;
						}

						oTo = oAnimation.KeyFrames[0].Value as AxisAngleRotation3D;
						oDuration = TimeSpan.FromMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
						iFrameIndex = 0;
					}
					else if (oAnimation.KeyFrames.Count == 2)
					{
						if (!(oAnimation.KeyFrames[0].Value is AxisAngleRotation3D))
						{
							return null;
						}

						if (!(oAnimation.KeyFrames[1].Value is AxisAngleRotation3D))
						{
							return null;
						}

						oStartTime = oStoryboardStartTime.AddMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));

						oFrom = oAnimation.KeyFrames[0].Value as AxisAngleRotation3D;
						oTo = oAnimation.KeyFrames[1].Value as AxisAngleRotation3D;
						oDuration = TimeSpan.FromMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[1].KeyTime) - GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
						iFrameIndex = 1;
					}
					else if (oAnimation.KeyFrames.Count > 2)
					{
						throw new NotSupportedException("Rotation3DAnimationUsingKeyFrames with more than two KeyFrames are not supported.");
					}

					IEasingFunction oEasingFunction = null;

					if (iFrameIndex >= 0 && oAnimation.KeyFrames[iFrameIndex] is EasingRotation3DKeyFrame oEasingKeyFrame)
					{
						oEasingFunction = oEasingKeyFrame.EasingFunction;
					}

					MethodInfo oSetter = oProperty.GetSetMethod();

					if (oSetter != null)
					{
						return
							new CompositionTargetRenderingAxisAngleRotation3DAnimation(
								oValue => oSetter.Invoke(oTarget, new object[] { oValue }),
								oStartTime,
								oFrom,
								oTo,
								oDuration.HasTimeSpan ? oDuration.TimeSpan : new TimeSpan(),
								oEasingFunction);
					}
				}
			}

			return null;
		}

		private static ICompositionTargetRenderingAnimation Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, ColorAnimationUsingKeyFrames oAnimation)
		{
			if (oAnimation == null)
			{
				return null;
			}

			if (oAnimation.KeyFrames.Count == 0)
			{
				return null;
			}

			PropertyPath oTargetProperty = Storyboard.GetTargetProperty(oAnimation);
			object oTarget = GetTarget(oContainingObject, oAnimation);

			if (oTarget != null && oTargetProperty != null)
			{
				PropertyInfo oProperty = GetProperty(ref oTarget, oTargetProperty);

				if (oProperty != null)
				{
					Color oFromValue = Colors.Transparent;
					Color oToValue = Colors.Transparent;
					Duration oDuration = new Duration();
					DateTime oStartTime = oStoryboardStartTime;

					// The current color is unboxed, so the property must hold a Color. No easing
					// is read from color frames; null is passed instead.
					if (oAnimation.KeyFrames.Count == 1)
					{
						MethodInfo oGetter = oProperty.GetGetMethod();

						if (oGetter != null)
						{
							oFromValue = (Color)oGetter.Invoke(oTarget, null);
						}

						oToValue = oAnimation.KeyFrames[0].Value;
						// A single color frame becomes a zero-length segment placed at the frame's
						// key time. For a key time of 300 ms, the segment starts 300 ms after the
						// storyboard start.
						oDuration = TimeSpan.FromMilliseconds(0);
						oStartTime = oStoryboardStartTime.AddMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
					}
					else if (oAnimation.KeyFrames.Count == 2)
					{
						oStartTime = oStoryboardStartTime.AddMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));

						oFromValue = oAnimation.KeyFrames[0].Value;
						oToValue = oAnimation.KeyFrames[1].Value;
						oDuration = TimeSpan.FromMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[1].KeyTime) - GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
					}
					else if (oAnimation.KeyFrames.Count > 2)
					{
						throw new NotSupportedException("ColorAnimationUsingKeyFrames with more than two KeyFrames are not supported.");
					}

					MethodInfo oSetter = oProperty.GetSetMethod();

					if (oSetter != null)
					{
						return
							new CompositionTargetRenderingColorAnimation(
								oValue => oSetter.Invoke(oTarget, new object[] { oValue }),
								oStartTime,
								oFromValue,
								oToValue,
								oDuration.HasTimeSpan ? oDuration.TimeSpan : new TimeSpan(),
								null);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Object key frames are converted only for properties handled by ConvertBrushProperty.
		/// Other property types yield null.
		/// </summary>
		private static ICompositionTargetRenderingAnimation Convert(FrameworkElement oContainingObject, DateTime oStoryboardStartTime, ObjectAnimationUsingKeyFrames oAnimation)
		{
			if (oAnimation == null)
			{
				return null;
			}

			if (oAnimation.KeyFrames.Count == 0)
			{
				return null;
			}

			PropertyPath oTargetProperty = Storyboard.GetTargetProperty(oAnimation);
			object oTarget = GetTarget(oContainingObject, oAnimation);

			if (oTarget != null && oTargetProperty != null)
			{
				PropertyInfo oProperty = GetProperty(ref oTarget, oTargetProperty);

				if (oProperty != null)
				{
					return ConvertBrushProperty(oStoryboardStartTime, oAnimation, oProperty, oTarget);
				}
			}

			return null;
		}

		private static ICompositionTargetRenderingAnimation ConvertBrushProperty(DateTime oStoryboardStartTime, ObjectAnimationUsingKeyFrames oAnimation, PropertyInfo oProperty, object oTarget)
		{
			// The declared property type must equal Brush exactly, so a property declared as a
			// derived brush type is not handled. Frame values that are not brushes become null
			// through `as`.
			if (oProperty.PropertyType == typeof(Brush))
			{
				Brush oFromValue = null;
				Brush oToValue = null;
				Duration oDuration = new Duration();
				DateTime oStartTime = oStoryboardStartTime;

				if (oAnimation.KeyFrames.Count == 1)
				{
					MethodInfo oGetter = oProperty.GetGetMethod();

					if (oGetter != null)
					{
						oFromValue = (Brush)oGetter.Invoke(oTarget, null);
					}

					// As with colors, a single frame becomes a zero-length segment at its own key
					// time, with the current brush read above as the from value.
					oToValue = oAnimation.KeyFrames[0].Value as Brush;
					oDuration = TimeSpan.FromMilliseconds(0);
					oStartTime = oStoryboardStartTime.AddMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
				}
				else if (oAnimation.KeyFrames.Count == 2)
				{
					oStartTime = oStoryboardStartTime.AddMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));

					oFromValue = oAnimation.KeyFrames[0].Value as Brush;
					oToValue = oAnimation.KeyFrames[1].Value as Brush;
					oDuration = TimeSpan.FromMilliseconds(GetKeyTimeMilliseconds(oAnimation.KeyFrames[1].KeyTime) - GetKeyTimeMilliseconds(oAnimation.KeyFrames[0].KeyTime));
				}
				else if (oAnimation.KeyFrames.Count > 2)
				{
					throw new NotSupportedException("ObjectAnimationUsingKeyFrames with more than two KeyFrames are not supported.");
				}

				MethodInfo oSetter = oProperty.GetSetMethod();

				if (oSetter != null)
				{
					return
						new CompositionTargetRenderingBrushAnimation(
							oValue => oSetter.Invoke(oTarget, new object[] { oValue }),
							oStartTime,
							oFromValue,
							oToValue,
							oDuration.HasTimeSpan ? oDuration.TimeSpan : new TimeSpan(),
							null);
				}
			}

			return null;
		}

		/// <summary>
		/// KeyTime.TimeSpan throws InvalidOperationException for percent, uniform or paced key
		/// times, so only TimeSpan key times can be converted.
		/// </summary>
		private static double GetKeyTimeMilliseconds(KeyTime oKeyTime)
		{
			return oKeyTime.TimeSpan.TotalMilliseconds;
		}

		/// <summary>
		/// Storyboard.Target set on the timeline wins. Otherwise Storyboard.TargetName is resolved
		/// with FindName from oContainingObject's name scope. A missing containing object or an
		/// empty name gives null.
		/// </summary>
		private static object GetTarget(FrameworkElement oContainingObject, DependencyObject oAnimation)
		{
			DependencyObject oTarget = Storyboard.GetTarget(oAnimation);

			if (oTarget != null)
			{
				return oTarget;
			}

			if (oContainingObject == null)
			{
				return null;
			}

			string strTargetName = Storyboard.GetTargetName(oAnimation);

			if (string.IsNullOrEmpty(strTargetName))
			{
				return null;
			}

			return oContainingObject.FindName(strTargetName);
		}

		/// <summary>
		/// Path parameters are kept in their listed order, and any parameter that is not a
		/// DependencyProperty becomes a null entry so positions stay aligned with path segments.
		/// oTarget is passed by ref because the walk replaces it with the object that owns the
		/// returned property.
		/// </summary>
		private static PropertyInfo GetProperty(ref object oTarget, PropertyPath oTargetProperty)
		{
			if (oTargetProperty == null)
			{
				return null;
			}

			List<DependencyProperty> oPathParameters = new List<DependencyProperty>();

			if (oTargetProperty.PathParameters != null)
			{
				oPathParameters.AddRange(oTargetProperty.PathParameters.Select(oParameter => oParameter as DependencyProperty));
			}

			return GetProperty(ref oTarget, oTargetProperty.Path, oPathParameters);
		}

		private static PropertyInfo GetProperty(ref object oTarget, string strTargetPropertyPath, List<DependencyProperty> oPathParameters)
		{
			if (string.IsNullOrEmpty(strTargetPropertyPath))
			{
				return null;
			}

			// A path without dots is one segment, looked up directly on oTarget, which stays
			// unchanged. A "(0)" placeholder in it is resolved with the first parameter.
			if (!strTargetPropertyPath.Contains('.'))
			{
				string strPropertyName = GetPropertyName(strTargetPropertyPath, oPathParameters?.FirstOrDefault());

				return oTarget.GetType().GetProperty(strPropertyName);
			}
			else
			{
				// A dotted path is split into segments and walked from segment 0.
				string[] oTargetPropertyPathElements = strTargetPropertyPath.Split(new char[] { '.' });

				return GetProperty(ref oTarget, 0, oTargetPropertyPathElements, oPathParameters);
			}
		}

		/// <summary>
		/// The parameter for a segment is chosen by the segment's position, not by the digit inside
		/// the parentheses. For example, take path "(0).(1)" with RenderTransform and X parameters.
		/// Segment 0 becomes "RenderTransform", its getter runs, and oTarget becomes the transform
		/// object. Segment 1 becomes "X" and is the last segment, so its PropertyInfo is returned
		/// with oTarget left on the transform.
		/// </summary>
		private static PropertyInfo GetProperty(ref object oTarget, int iCurrentIndex, string[] oTargetPropertyPathElements, List<DependencyProperty> oPathParameters)
		{
			// A segment beyond the end of the parameter list gets a null parameter.
			DependencyProperty oPathParameter = oPathParameters != null && iCurrentIndex < oPathParameters.Count ? oPathParameters[iCurrentIndex] : null;
			string strPropertyName = GetPropertyName(oTargetPropertyPathElements[iCurrentIndex], oPathParameter);

			if (string.IsNullOrEmpty(strPropertyName))
			{
				return null;
			}

			if (oTarget == null)
			{
				return null;
			}

			// A suffix such as "Children[2]" is split into the name "Children" and index 2. A
			// malformed index gives a null name and ends the walk.
			strPropertyName = RemoveArrayIndexFromPath(strPropertyName, out int? iArrayIndex);

			if (string.IsNullOrEmpty(strPropertyName))
			{
				return null;
			}

			PropertyInfo oProperty = oTarget.GetType().GetProperty(strPropertyName);

			if (oProperty != null)
			{
				// A property without a public getter ends the walk with null, even on the last
				// segment.
				MethodInfo oGetTypeSafeMethod = oProperty.GetGetMethod();

				if (oGetTypeSafeMethod != null)
				{
					if (iCurrentIndex < oTargetPropertyPathElements.Length - 1)
					{
						if (iArrayIndex == null)
						{
							// On an intermediate segment, oTarget becomes the property's value. A
							// null value is caught by the null check in the next call.
							oTarget = oGetTypeSafeMethod.Invoke(oTarget, null);

							return GetProperty(ref oTarget, iCurrentIndex + 1, oTargetPropertyPathElements, oPathParameters);
						}
						else
						{
							object oTargetArray = oGetTypeSafeMethod.Invoke(oTarget, null);

							if (oTargetArray == null)
							{
								return null;
							}

							if (!(oTargetArray is IEnumerable oEnumerableArray))
							{
								return null;
							}

							IEnumerator oEnumerator = oEnumerableArray.GetEnumerator();

							// Any IEnumerable works, not only lists or arrays. For index 2,
							// elements 0, 1 and 2 are assigned to oTarget in turn, and the loop
							// stops when iIndex reaches 3.
							for (int iIndex = 0; oEnumerator.MoveNext() && iIndex <= iArrayIndex.Value; iIndex++)
							{
								oTarget = oEnumerator.Current;
							}

							if (oTarget == null)
							{
								return null;
							}

							return GetProperty(ref oTarget, iCurrentIndex + 1, oTargetPropertyPathElements, oPathParameters);
						}
					}

					// This is the last segment, so oTarget now holds the object that owns this
					// property.
					return oProperty;
				}
			}

			return null;
		}

		private static string RemoveArrayIndexFromPath(string strPropertyName, out int? oArrayIndex)
		{
			if (!strPropertyName.Contains('['))
			{
				oArrayIndex = null;

				return strPropertyName;
			}

			// Splitting "Children[2]" on both brackets with empty entries removed gives "Children"
			// and "2". Inputs that do not give exactly two parts, such as "[2]" or "A[1][2]",
			// return null.
			string[] oPropertyNameElements = strPropertyName.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);

			if (oPropertyNameElements.Length != 2)
			{
				oArrayIndex = null;

				return null;
			}

			// The index is parsed with the invariant culture. A non-numeric index such as "A[x]"
			// returns null.
			if (int.TryParse(oPropertyNameElements[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int iIndex))
			{
				oArrayIndex = iIndex;

				return oPropertyNameElements[0];
			}

			oArrayIndex = null;

			return null;
		}

		private static string GetPropertyName(string strTargetPropertyPath, DependencyProperty oPathParameter)
		{
			// The pattern matches a single digit in parentheses, so "(0)" with
			// UIElement.OpacityProperty becomes "Opacity", while "(10)" and plain names such as
			// "Width" pass through unchanged.
			Regex oPathParameterRegex = new Regex(@"\(\d\)");

			if (oPathParameterRegex.IsMatch(strTargetPropertyPath))
			{
				return oPathParameterRegex.Replace(strTargetPropertyPath, oPathParameter.Name);
			}

			return strTargetPropertyPath;
		}
	}
}
