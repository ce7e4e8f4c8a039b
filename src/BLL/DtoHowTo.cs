/*
 * Carries the nine fields of an MT4.Model.HowTo record through a plain serializable object. Set
 * copies every field from a model instance into this one and returns this, so construction and
 * filling can be chained in one expression. Model goes the other way, building a HowTo from the
 * current values.
 */
using System;

namespace BLL
{
    [Serializable()]
    public class dtoHowTo
    {
        public dtoHowTo() { }

        public String Title { set; get; }
        public String Tag { set; get; }
        public String ToolTip { set; get; }
        public String Type { set; get; }
        public String Link { set; get; }
        public String HelpLink { set; get; }
        public int DisplayOrder { set; get; }
        public String Image { set; get; }
        public string Lang { set; get; }

        /// <summary>
        /// Overwrites all nine fields, so reusing an instance leaves nothing from its earlier
        /// state; a null howto throws NullReferenceException on the first read.
        /// </summary>
        public dtoHowTo Set(MT4.Model.HowTo howto)
        {
            Title = howto.Title ;
            Tag = howto.Tag;
            ToolTip = howto.ToolTip  ;
            Type = howto.Type ;
            Link = howto.Link;
            HelpLink = howto.HelpLink;
            DisplayOrder = howto.DisplayOrder ;
            Image = howto.Image;
            Lang = howto.Lang;

            return this;
        }

        /// <summary>
        /// Builds a new HowTo on every get, so edits made to the returned object never flow back
        /// into this one.
        /// </summary>
        public MT4.Model.HowTo Model
        {
            get
            {
                return new MT4.Model.HowTo {
                    Title=Title,
                    Tag=Tag ,  
                    ToolTip=ToolTip  ,
                    Type=Type ,  
                    Link=Link, 
                    HelpLink= HelpLink,
                    DisplayOrder=DisplayOrder ,
                    Image=Image,
                    Lang=Lang
                };
            }
        }
    }
}
