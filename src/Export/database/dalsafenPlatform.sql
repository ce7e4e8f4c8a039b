-- The platform database of the MT4 module: the elements of the systems (functions, variables, logics...) and their parts.
-- Seeded with the platform functions the code generator always takes in: the On... event functions (OnTick the
-- predefined entry function) and fnWriteComment.
CREATE TABLE Element (ElementGuid NVARCHAR NOT NULL, Kind NVARCHAR NOT NULL, bReadOnly INT, Comment NVARCHAR, TimeStamp NVARCHAR, bAllowClone INT, Type NVARCHAR, ToolTip NVARCHAR, Author NVARCHAR, Name NVARCHAR, SystemName NVARCHAR, SystemGuid NVARCHAR, Version NVARCHAR, Platform NVARCHAR, HelpTopic NVARCHAR, FunctionTypeType NVARCHAR, CodeType NVARCHAR, ReturnType NVARCHAR, DrawingXml BLOB, LibraryFunctionName NVARCHAR, bEntryPoint DECIMAL, Category NVARCHAR, Configured DECIMAL, BuildNumber INT, Code NVARCHAR, DataType NVARCHAR, VarType NVARCHAR, DefaultValue NVARCHAR, Value NVARCHAR, bOnOpenTradeList NVARCHAR, bOnInputList NVARCHAR, EnumName NVARCHAR, DisplayOrder INT, FunctionParameterGuid NVARCHAR, VariableCategory NVARCHAR, UserControl NVARCHAR, PRIMARY KEY (ElementGuid));
CREATE TABLE Dependency (ElementGuid NVARCHAR NOT NULL, DependencyGuid NVARCHAR NOT NULL, Type NVARCHAR, Name NVARCHAR, Data NVARCHAR, PRIMARY KEY (ElementGuid, DependencyGuid), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE DisplayInfo (ElementGuid NVARCHAR NOT NULL, ToolBoxPaneName NVARCHAR, TreeviewName NVARCHAR, TreeviewMenuPath NVARCHAR, DisplayOrder INT NOT NULL, IconIndexSmall INT, IconIndexMedium INT, IconIndexLarge INT, PRIMARY KEY (ElementGuid, DisplayOrder), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE Message (ElementGuid NVARCHAR NOT NULL, MessageString NVARCHAR, MessageData NVARCHAR, SoundFile NVARCHAR, bEnabled INT, Type NVARCHAR NOT NULL, bLastError INT, bThisValue INT, MessageId INT NOT NULL, PRIMARY KEY (ElementGuid, Type), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE NVP (ElementGuid NVARCHAR NOT NULL, Name NVARCHAR NOT NULL, Value NVARCHAR, PRIMARY KEY (ElementGuid, Name), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE Offset (Action NVARCHAR, OffsetValue NVARCHAR, Point NVARCHAR, bOffsetEnabled INT, ElementGuid NVARCHAR NOT NULL, PRIMARY KEY (ElementGuid), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE Tag (ElementGuid NVARCHAR NOT NULL, Name NVARCHAR, Value NVARCHAR, PRIMARY KEY (ElementGuid), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE UserIcon (Guid NVARCHAR NOT NULL, IconType NVARCHAR, Filename NVARCHAR, Name NVARCHAR, DisplayName NVARCHAR, PRIMARY KEY (Guid));
CREATE TABLE Manager (ElementGuid NVARCHAR NOT NULL, ManagerTypeType NVARCHAR NOT NULL, PRIMARY KEY (ElementGuid, ManagerTypeType), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);
CREATE TABLE Condition (ElementGuid NVARCHAR NOT NULL, LeftOperand NVARCHAR, RightOperand NVARCHAR, Operator NVARCHAR, NextOperation NVARCHAR, NumOpenParenthesis INT, NumCloseParenthesis INT, ConditionOrder INT NOT NULL, PRIMARY KEY (ElementGuid, ConditionOrder), FOREIGN KEY (ElementGuid) REFERENCES Element (ElementGuid) ON DELETE CASCADE);

INSERT INTO Element (ElementGuid, Kind, bReadOnly, Comment, TimeStamp, bAllowClone, Type, ToolTip, Author, Name, Version, Platform, HelpTopic,
 FunctionTypeType, CodeType, ReturnType, LibraryFunctionName, bEntryPoint, Configured, BuildNumber, Code) VALUES
 ('platform-oninit', 'Function', 1, 'OnInit', '', 0, 'function', 'Runs when the EA starts', 'MetaQuotes', 'OnInit', '1.0', 'mt4', 'function',
  'function-platform', 'native', 'int', 'OnInit', 0, 1, 0, 'int OnInit()
{
   //__EA_COMMENT__
   return(INIT_SUCCEEDED);
}'),
 ('platform-ondeinit', 'Function', 1, 'OnDeinit', '', 0, 'function', 'Runs when the EA stops', 'MetaQuotes', 'OnDeinit', '1.0', 'mt4', 'function',
  'function-platform', 'native', 'void', 'OnDeinit', 0, 1, 0, 'void OnDeinit(const int reason)
{
   Comment("");
}'),
 ('platform-ontick', 'Function', 1, 'OnTick', '', 0, 'function', 'Runs on every tick: the entry function of a system''s drawing', 'MetaQuotes', 'OnTick', '1.0', 'mt4', 'function',
  'function-platform', 'native', 'void', 'OnTick', 1, 1, 0, 'void OnTick()
{
}'),
 ('platform-fnwritecomment', 'Function', 1, 'fnWriteComment', '', 0, 'function', 'Writes a comment on the chart', 'MetaQuotes', 'fnWriteComment', '1.0', 'mt4', 'function',
  'function-platform', 'native', 'void', 'fnWriteComment', 0, 1, 0, 'void fnWriteComment(string text)
{
   Comment(text);
}');

INSERT INTO Dependency (ElementGuid, DependencyGuid, Type, Name, Data) VALUES
 ('platform-oninit', 'platform-fnwritecomment', 'function', 'fnWriteComment', 'tag=//__EA_COMMENT__|template=O:EAComment');
