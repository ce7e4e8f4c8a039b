/*
 * Carries one language's name, icon, display order and culture code, filled from the Language
 * entity by Set, which returns itself.
 */
using UxDto;
namespace BLL
{
    public class dtoLanguage
    {
       public string Name { get; set; }
       public string Icon { get; set; }
       public int DisplayOrder { get; set; }
       public string Lang { get; set; }



    /// <summary>
    /// Fills this Dto object from a Language
    /// </summary>
    public dtoLanguage Set(MT4.Model.Language language)
    {
        Name = language.Name;
        Icon = language.Icon;
        // Value throws InvalidOperationException when the entity's DisplayOrder is null.
        DisplayOrder = language.DisplayOrder.Value;
        Lang = language.Lang;
        return this;
    }

    }
}
