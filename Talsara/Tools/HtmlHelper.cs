/*
 * Rewrites image references in HTML and strips script blocks. GetImageSources pulls each
 * double-quoted src value from img tags, GetImages pairs each one with its file name, and
 * ChangeAssetPaths swaps every src for that file name placed under an asset folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Talsara.Tools
{
	public static class HtmlHelper
	{
		#region Methods

		/// <summary>
		/// With assetFolderPath "assets", a src of img/a.png is replaced everywhere in the text by
		/// assets/a.png; with a blank folder it becomes a.png. Null or blank HTML returns null.
		/// </summary>
		public static string ChangeAssetPaths(string htmlInput, string assetFolderPath)
		{
			if (string.IsNullOrWhiteSpace(htmlInput))
			{
				return null;
			}

			var images = GetImages(htmlInput);
			foreach (var image in images.Distinct())
			{
				var path = string.IsNullOrWhiteSpace(assetFolderPath) ? image.Key : $"{assetFolderPath}/{image.Key}";
				htmlInput = htmlInput.Replace(image.Value, path);
			}

			return htmlInput;
		}

		public static string CleanOfScripts(string htmlInput)
		{
			if (string.IsNullOrWhiteSpace(htmlInput))
			{
				return null;
			}

			// The lazy match stops at the first closing tag, and tags match regardless of case.
			// Each removed block becomes a single space.
			return Regex.Replace(htmlInput, "<script[\\s\\S]*?</script>", " ", RegexOptions.IgnoreCase);
		}

		public static IEnumerable<KeyValuePair<string, string>> GetImages(string html)
		{
			if (string.IsNullOrWhiteSpace(html))
			{
				return new KeyValuePair<string, string>[0];
			}

			var matches = GetImageSources(html);
			return matches.Select(match => new
			{
				match,
				lastPart = Path.GetFileName(match)
			})
				.Where(a => !string.IsNullOrWhiteSpace(a.lastPart))
				.Select(a => new KeyValuePair<string, string>(a.lastPart, a.match));
		}

		/// <summary>
		/// Only double-quoted src values inside tags starting with lowercase &lt;img are found, and
		/// the results are produced lazily.
		/// </summary>
		public static IEnumerable<string> GetImageSources(string html)
		{
			if (string.IsNullOrWhiteSpace(html))
			{
				return new string[0];
			}

			const string pattern = "<img[^>]+src=\"([^\">]+)\"";
			var matches = Regex.Matches(html, pattern, RegexOptions.Compiled);
			return matches.Cast<Match>()
				.Select(m => m.Groups[1].Value);
		}


		#endregion
	}
}
