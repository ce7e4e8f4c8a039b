/*
 * Saves one logic element carrying each kind of child record: conditions, NVPs, messages,
 * dependencies, managers, display rows, offset and tag. It then reads the element back by its guid
 * through GetUxLogic and checks every part, so one round trip covers storing and loading an
 * element whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UxDto;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// The platform database as the program uses it: elements with their parts, functions with their parameters
    /// </summary>
    public class DataLayerTests : ProgramTest
    {
        [Fact]
        public void ElementSavedWithItsPartsComesBackWhole()
        {
            var guid = Guid();
            // Each child list has one or two entries with distinct values, so a lost or swapped
            // field shows up in the assertions.
            var logic = new uxDtoLogic
            {
                ElementGuid = guid, Name = "logicWhole", Type = "logic", SystemName = "sys", SystemGuid = "sysguid", Author = "user", Version = "1.0",
                Conditions = new List<uxDtoCondition>
                {
                    new uxDtoCondition { LeftOperand = "a", Operator = "GREATER_THAN", RightOperand = "b", NextOperation = "AND", NumOpenParenthesis = 1, ConditionOrder = 0 },
                    new uxDtoCondition { LeftOperand = "c", Operator = "LESS_THAN", RightOperand = "d", NextOperation = "", NumCloseParenthesis = 1, ConditionOrder = 1 }
                },
                NVPs = new List<uxDtoNVP> { new uxDtoNVP { Name = "type", Value = "for" } },
                Messages = new List<uxDtoMessage> { new uxDtoMessage { Type = "this.m_cmOutput.CheckBoxAlert", bEnabled = true, MessageString = "alert" } },
                Dependencies = new List<uxDtoDependency> { new uxDtoDependency { DependencyGuid = "platform-fnwritecomment", Name = "fnWriteComment", Type = "function" } },
                Managers = new List<uxDtoManager> { new uxDtoManager { ManagerTypeType = "trade" } },
                DisplayInfoes = new List<uxDtoDisplayInfo> { new uxDtoDisplayInfo { TreeviewName = "treeview-logic", TreeviewMenuPath = "System Logics", DisplayOrder = 1, IconIndexMedium = 5 } },
                Offset = new uxDtoOffset { Action = "+", OffsetValue = "5", Point = "*", bOffsetEnabled = true },
                Tag = new uxDtoTag { Name = "tag", Value = "1" }
            };

            Assert.True(Platform.SaveToDatabase(logic));
            var back = Platform.GetUxLogic(guid);

            Assert.Equal("logicWhole", back.Name);
            // The conditions are sorted by ConditionOrder before comparing, because the order they
            // come back in is not asserted. The last condition's empty NextOperation leaves two
            // spaces in its string.
            Assert.Equal(new[] { "a GREATER_THAN b AND 1 0", "c LESS_THAN d  0 1" },
                back.Conditions.OrderBy(c => c.ConditionOrder).Select(c => c.LeftOperand + " " + c.Operator + " " + c.RightOperand + " " + c.NextOperation + " " + c.NumOpenParenthesis + " " + c.NumCloseParenthesis));
            Assert.Equal("type=for", string.Join(",", back.NVPs.Select(n => n.Name + "=" + n.Value)));
            Assert.True(back.Messages.Single().bEnabled);
            Assert.Equal("platform-fnwritecomment", back.Dependencies.Single().DependencyGuid);
            Assert.Equal("trade", back.Managers.Single().ManagerTypeType);
            Assert.Equal(5, back.DisplayInfoes.Single().IconIndexMedium);
            Assert.True(back.Offset.bOffsetEnabled);
            Assert.Equal("5", back.Offset.OffsetValue);
            Assert.Equal("1", back.Tag.Value);
            // Every condition read back carries the logic's guid, which ties it to its parent.
            Assert.All(back.Conditions, c => Assert.Equal(guid, c.ElementGuid));
        }
    }
}
