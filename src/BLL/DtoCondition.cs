/*
 * Holds one condition of an element as plain fields, copied in from the stored model by Set, which
 * returns the same instance so it can follow new.
 */
namespace BLL
{
    public class dtoCondition
    {
        public string ElementGuid;
        public string LeftOperand;
        public string RightOperand;
        public string Operator;
        public string NextOperation;
        public int NumOpenParenthesis;
        public int NumCloseParenthesis;
        public int ConditionOrder;

        public dtoCondition Set(MT4.Model.Condition model)
        {
            ElementGuid = model.ElementGuid;
            LeftOperand = model.LeftOperand;
            RightOperand = model.RightOperand;
            Operator = model.Operator;
            NextOperation = model.NextOperation;
            // A null count in the model becomes 0, so a condition stored without parentheses reads
            // as having none.
            NumOpenParenthesis = model.NumOpenParenthesis.GetValueOrDefault();
            NumCloseParenthesis = model.NumCloseParenthesis.GetValueOrDefault();
            ConditionOrder = model.ConditionOrder;
            return this;
        }
    }
}
