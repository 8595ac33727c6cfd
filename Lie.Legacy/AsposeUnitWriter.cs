/*
 * Writes a unit string such as m^(2) or CO_2 into a Word document through an Aspose
 * DocumentBuilder, turning ^ and _ markers into superscript and subscript font settings.
 * WriteUnitString walks the string one character at a time, tracking a bracket depth and a flag
 * for an active marker. The private helpers test whether a bracket directly follows a marker and
 * switch the builder's font flags. Whenever a builder is given, its font is left with both flags
 * cleared on return.
 */
using System;
using Aspose.Words;

namespace Lie.Legacy
{
    public class AsposeUnitWriter
    {
        /// <summary>
        /// Font states the builder can be switched between; None clears both superscript and
        /// subscript.
        /// </summary>
        private enum Formating
        {
            None = 0,
            Superscript = 1,
            Subscript = 2
        }

        /// <summary>
        /// Trace of m^(2): m is written plainly, ^ turns superscript on and is not written, the (
        /// right after it opens a group at depth 1 and is dropped, 2 is written raised, and the
        /// closing ) drops the depth to 0, resets the font and is dropped. Without brackets, as in
        /// m^2s, the raised formatting lasts until the next marker or the end of the string.
        /// </summary>
        internal static void WriteUnitString(DocumentBuilder oBuilder, string strUnit)
        {
            if (oBuilder != null && !string.IsNullOrEmpty(strUnit))
            {
                int bracketDepth = 0;
                bool isSpecialChars = false;
                for (int iCounter = 0; iCounter < strUnit.Length; iCounter++)
                {
                    string strChar = strUnit.Substring(iCounter, 1);
                    if ("^".Equals(strChar))
                    {
                        SetFormatingTo(oBuilder, Formating.Superscript);
                        isSpecialChars = true;
                    }
                    else if ("_".Equals(strChar))
                    {
                        SetFormatingTo(oBuilder, Formating.Subscript);
                        isSpecialChars = true;
                    }
                    else if ("(".Equals(strChar) && isSpecialChars && bracketDepth > 0)
                    {
                        bracketDepth += 1;
                        oBuilder.Write(strChar);
                    }
                    else if ("(".Equals(strChar) && isSpecialChars && bracketDepth <= 0 && JustStartedSpecialFormating(strUnit, iCounter))
                    {
                        bracketDepth = 1;
                    }
                    else if (")".Equals(strChar) && isSpecialChars && bracketDepth > 0)
                    {
                        bracketDepth -= 1;
                        if (bracketDepth == 0)
                        {
                            SetFormatingTo(oBuilder, Formating.None);
                            isSpecialChars = false;
                        }
                        else
                        {
                            oBuilder.Write(strChar);
                        }
                    }
                    else
                    {
                        oBuilder.Write(strChar);
                    }
                }
            }
            // Runs even for null or empty input, so text the caller writes next starts
            // unformatted.
            SetFormatingTo(oBuilder, Formating.None);
        }

        /// <summary>
        /// True only when the character before iIndex is ^ or _; index 0 has no predecessor and
        /// yields false.
        /// </summary>
        private static bool JustStartedSpecialFormating(string strString, int iIndex)
        {
            int iMinusIndex = iIndex - 1;
            if (iMinusIndex < 0)
            {
                return false;
            }
            if (strString[iMinusIndex] == '^' || strString[iMinusIndex] == '_')
            {
                return true;
            }
            return false;
        }

        private static void SetFormatingTo(DocumentBuilder oBuilder, Formating oFormatting)
        {
            if (oBuilder != null)
            {
                switch (oFormatting)
                {
                    case Formating.Superscript:
                        oBuilder.Font.Superscript = true;
                        oBuilder.Font.Subscript = false;
                        break;
                    case Formating.Subscript:
                        oBuilder.Font.Superscript = false;
                        oBuilder.Font.Subscript = true;
                        break;
                    default:
                        oBuilder.Font.Superscript = false;
                        oBuilder.Font.Subscript = false;
                        break;
                }
            }
        }
    }
}
