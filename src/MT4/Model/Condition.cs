/*
 * Holds one condition of an element (operands, operator, following operation, parenthesis counts
 * and order). Two Set overloads fill it from either a BLL dtoCondition or a uxDtoCondition by
 * copying the same eight values.
 */
using BLL;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using UxDto;

namespace MT4.Model
{
    public class Condition
    {
        /// <summary>
        /// Returns this, so a new Condition can be filled and used in one expression. Element is
        /// not touched.
        /// </summary>
        public Condition Set(dtoCondition condition, bool newGuid)
        {
            // With newGuid true, the source ElementGuid is ignored and a fresh Guid string is
            // stored instead.
            ElementGuid = newGuid ? Guid.NewGuid().ToString() : condition.ElementGuid;
            LeftOperand = condition.LeftOperand;
            RightOperand = condition.RightOperand;
            Operator = condition.Operator;
            NextOperation = condition.NextOperation;
            NumCloseParenthesis = condition.NumCloseParenthesis;
            NumOpenParenthesis = condition.NumOpenParenthesis;
            ConditionOrder = condition.ConditionOrder;
            return this;
        }

        /// <summary>
        /// Same copy as above for the ux type.
        /// </summary>
        public Condition Set(uxDtoCondition condition, bool newGuid)
        {
            ElementGuid = newGuid ? Guid.NewGuid().ToString() : condition.ElementGuid;
            LeftOperand = condition.LeftOperand;
            RightOperand = condition.RightOperand;
            Operator = condition.Operator;
            NextOperation = condition.NextOperation;
            NumCloseParenthesis = condition.NumCloseParenthesis;
            NumOpenParenthesis = condition.NumOpenParenthesis;
            ConditionOrder = condition.ConditionOrder;
            return this;
        }

        public string ElementGuid { get; set; }

        public string LeftOperand { get; set; }

        public string RightOperand { get; set; }

        public string Operator { get; set; }

        public string NextOperation { get; set; }

        /// <summary>
        /// Parenthesis counts are nullable and copied as given, so a null in the source stays null.
        /// </summary>
        public int? NumOpenParenthesis { get; set; }

        public int? NumCloseParenthesis { get; set; }

        public int ConditionOrder { get; set; }

        public virtual Element Element { get; set; }
    }
}
