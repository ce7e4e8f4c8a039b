/*
 * Records one dependency of an element (guid, type, name, data), filled from a BLL dtoDependency
 * or a uxDtoDependency by matching Set overloads.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using BLL;
using UxDto;

namespace MT4.Model
{
    public class Dependency
    {
        /// <summary>
        /// The owning element's guid comes from the elementGuid argument, not from the source
        /// object, so the same dependency can be attached to another element. Returns this.
        /// </summary>
        public Dependency Set(dtoDependency dependency, string elementGuid)
        {
            ElementGuid = elementGuid;
            DependencyGuid = dependency.DependencyGuid;
            Type = dependency.Type;
            Name = dependency.Name;
            Data = dependency.Data;
            return this;
        }

        public Dependency Set(uxDtoDependency dependency, string elementGuid)
        {
            ElementGuid = elementGuid;
            DependencyGuid = dependency.DependencyGuid;
            Type = dependency.Type;
            Name = dependency.Name;
            Data = dependency.Data;
            return this;
        }

        public string ElementGuid { get; set; }

        public string DependencyGuid { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        public virtual Element Element { get; set; }
    }
}
