/*
 * Reads languages from the configuration store, keeping those with a positive DisplayOrder sorted
 * by it, and returns them as dtoLanguage or uxDtoLanguage lists. The three index lookups each
 * reload the list through GetAll and return the position of the first match. Data-access errors
 * are logged, and the caller gets an empty list, or for GetAllUxDto possibly a partly filled one,
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UxDto;
using MT4.Model;
namespace BLL
{
    public class Language
    {
        public Language()
        {
            
        }

        /// <summary>
        /// Gets the Languages 
        /// </summary>
        /// <returns>Returns a List of Languages sorted by Display Order</returns>
    public List<dtoLanguage> GetAll()
    {
        var dtoLst = new List<dtoLanguage>();
        try
        {
            using (var dal = new MT4.Model.ConfigDAL<MT4.Model.Language>())
            {
                // ToList runs the query before ConvertAll, so conversion happens in memory after
                // the context is disposed.
                dtoLst = dal.Table.Where(o => o.DisplayOrder > 0).OrderBy(o => o.DisplayOrder).ToList().ConvertAll(x => new dtoLanguage().Set(x));
            }
        }
        catch (Exception ex)
        {
            Utils.Log(ex);
        }
        return dtoLst;
    }

    /// <summary>
    /// Gets all uxDtoLanguages
    /// </summary>
    /// <returns>uxDtoLanguages</returns>
    public static List<uxDtoLanguage> GetAllUxDto()
    {
        var modelLst = new List<MT4.Model.Language>();
        var uxDtoLst = new List<uxDtoLanguage>();
        
        try
        {
            using (var dal = new MT4.Model.ConfigDAL<MT4.Model.Language>())
            {
                modelLst = dal.Table.Where(o => o.DisplayOrder > 0).OrderBy(o => o.DisplayOrder).ToList();
            }
            foreach (var m in modelLst)
            {
                // Each entity is mapped one at a time, so an exception here leaves the languages
                // mapped so far in the returned list.
                uxDtoLst.Add(ProgramMain.Program.Mapper.Map<uxDtoLanguage>(m));
            }
        }
        catch (Exception ex)
        {
            Utils.Log(ex);
        }
        return uxDtoLst;
    }

    /// <summary>
    /// The comparison ignores case; with no match the result equals the number of languages, e.g. 3
    /// for three languages and an unknown name.
    /// </summary>
    public int GetIndex(string languageName)
    {
        var index = 0;
        foreach (var language in GetAll())
        {
            if (language.Name.ToLower() == languageName.ToLower())
                break;
            index++;
        }

        return index;
    }

    /// <summary>
    /// Same rules as the name lookup, but compares the culture code.
    /// </summary>
    public int GetIndexByCulture(string lang)
    {
        var index = 0;
        foreach (var language in GetAll())
        {
            if (language.Lang.ToLower() == lang.ToLower())
                break;
            index++;
        }

        return index;
    }


    /// <summary>
    /// Returns the position in the sorted list, not the display order itself: with orders 1, 2, 5,
    /// displayOrder 5 gives 2.
    /// </summary>
    public int GetIndex(int displayOrder)
    {
        var index = 0;
        foreach (var language in GetAll())
        {
            if (language.DisplayOrder == displayOrder)
                break;
            index++;
        }

        return index;
    }

    }
}
