/*
 * Checks a proposed name typed into a control and returns an error message, or an empty string
 * when the name is acceptable. Names are checked against reserved words from the config database
 * and against element names from the platform database. Reload refreshes both into static lists at
 * the start of every Validate call.
 */
using MT4.Model;
using ProgramMain;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace BLL
{
	/// <summary>
	/// 
	/// </summary>
	public static class Validator
	{
		private static List<string> _reservedWords = new List<string>();
		private static List<string> _elementNames = new List<string>();

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public static bool Reload()
        {
			using (var dal = new ConfigDAL<ReservedWord>())
			{
				_reservedWords = dal.Table.Select(r => r.Value).ToList<string>();
			}

			using (var pdal = new PlatformDAL<Element>())
			{
				// With a system selected, only that system's element names are taken, so a name
				// used in another system still passes; with none selected, names from all systems
				// count.
				if (Program.SelectedSystemGuid != null)
				{
					_elementNames = pdal.Table.Where(e => e.SystemGuid == Program.SelectedSystemGuid).Select(e => e.Name).Distinct().ToList<string>();
				}
				else
                {
					_elementNames = pdal.Table.Select(e => e.Name).Distinct().ToList<string>();

				}
			}
			return true;
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="control"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string Validate(Control control, string text)
        {
			// Reloading on every call costs two database queries per check but keeps the lists
			// current.
			Reload();

			var error = "";

			try
			{
				if (text.Trim().Length > 0)
				{
					// The format and availability rules apply only to TextBox controls; other
					// controls are checked only for blank text.
					if (control is TextBox)
					{
						// The first character comes from the untrimmed text, so a leading space
						// fails with "Must begin with a letter"; digits are rejected too, while an
						// underscore passes.
						if (!Char.IsLetter(text[0]) && text[0] != '_')
							error = _T("Must begin with a letter");
						else if (text.Trim().Contains(' '))
							error = _T("No spaces allowed");
						else
						{
							// Matching is exact and case-sensitive on the trimmed text.
							if (_reservedWords.Contains(text.Trim()) || _elementNames.Contains(text.Trim()))
								error = _T("Name not available");
						}
					}
				}
				else
				{
					error = _T("Can not be empty or blank");
				}
			}
			catch (Exception ex)
			{
				// A null text throws on Trim, is logged here, and the method returns the empty
				// string.
				Utils.Log(ex);
			}

			return error;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private static string _T(string text)
		{
			return Utils._T(text);
		}
	}
}
