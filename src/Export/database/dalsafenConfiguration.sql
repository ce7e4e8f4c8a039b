-- The configuration database of the MT4 module: schema and its plainest seed data (culture en).
CREATE TABLE Command (Type NVARCHAR, Name NVARCHAR, Image NVARCHAR, Lang NVARCHAR, Id INT NOT NULL, DisplayOrder INT, Items NVARCHAR, Tag NVARCHAR, ToolTip NVARCHAR, PRIMARY KEY (Id));
CREATE TABLE Context (GroupName NVARCHAR, Name NVARCHAR, Image NVARCHAR, RangeId INT, BeginGroup INT, Lang NVARCHAR, Id INT NOT NULL, DisplayOrder INT, Tag NVARCHAR, PRIMARY KEY (Id));
CREATE TABLE DrawingPadNode (NodeId INT NOT NULL, RowId INT, Color NVARCHAR, Width REAL, Rounded INT, ElementType NVARCHAR, HeightOverride REAL, ImageName NVARCHAR, PRIMARY KEY (NodeId));
CREATE TABLE Panel (ToolboxTag NVARCHAR, Name NVARCHAR NOT NULL, Image NVARCHAR, DisplayOrder INT, ToolTip NVARCHAR, Tag NVARCHAR, RichText NVARCHAR, PanelType NVARCHAR, Lang NVARCHAR NOT NULL, PRIMARY KEY (Name, Lang));
CREATE TABLE ToolBox (Name NVARCHAR NOT NULL, Tooltip NVARCHAR, Tag NVARCHAR, Image NVARCHAR, Type NVARCHAR, DisplayOrder INT, Lang NVARCHAR NOT NULL, PRIMARY KEY (Name, Lang));
CREATE TABLE TreeView (GroupName NVARCHAR NOT NULL, MenuNames NVARCHAR NOT NULL, ImageName NVARCHAR, DisplayOrder INT, ToolTip NVARCHAR, Lang NVARCHAR NOT NULL, NonDisplayName NVARCHAR, PRIMARY KEY (GroupName, MenuNames, Lang));
CREATE TABLE WelcomeIcon (IconType NVARCHAR, Name NVARCHAR NOT NULL, DisplayName NVARCHAR, Image NVARCHAR, IconText NVARCHAR, ToolTipCaption NVARCHAR, ToolTipText NVARCHAR, Position NVARCHAR, SystemType NVARCHAR, ElementGuid NVARCHAR, Lang NVARCHAR NOT NULL, PRIMARY KEY (Name, Lang));
CREATE TABLE DrawingPadNodeRow (RowId INT NOT NULL, RowNumber INT NOT NULL, InText NVARCHAR, OutText NVARCHAR, Lang NVARCHAR NOT NULL, InternalName NVARCHAR, PRIMARY KEY (RowId, RowNumber, Lang));
CREATE TABLE Enumeration (Platform NVARCHAR, Name NVARCHAR NOT NULL, Value NVARCHAR NOT NULL, EnumType NVARCHAR, DisplayOrder INT, UserValue NVARCHAR, PRIMARY KEY (Name, Value));
CREATE TABLE IdfTable (Platform NVARCHAR NOT NULL, CiName NVARCHAR NOT NULL, ValueType NVARCHAR, DataName NVARCHAR, DataType NVARCHAR, DataValue NVARCHAR, DisplayOrder INT NOT NULL, PRIMARY KEY (Platform, CiName, DisplayOrder));
CREATE TABLE ReservedWord (Platform NVARCHAR, Value NVARCHAR NOT NULL, PRIMARY KEY (Value));
CREATE TABLE UserOption (Category NVARCHAR, Name NVARCHAR NOT NULL, DataType NVARCHAR, Value NVARCHAR, EnumType NVARCHAR, Icon NVARCHAR, DisplayOrder INT, Lang NVARCHAR NOT NULL, ToolTip NVARCHAR, DefaultValue NVARCHAR, DisplayName NVARCHAR, Platform NVARCHAR, PRIMARY KEY (Name, Lang));
CREATE TABLE Language (Name NVARCHAR, Icon NVARCHAR, DisplayOrder INT, Lang NVARCHAR NOT NULL, PRIMARY KEY (Lang));
CREATE TABLE HowTo (Title NVARCHAR NOT NULL, Tag NVARCHAR, ToolTip NVARCHAR, Type NVARCHAR, Link NVARCHAR, HelpLink NVARCHAR, DisplayOrder INT NOT NULL, Image NVARCHAR, Lang NVARCHAR NOT NULL, PRIMARY KEY (Title, Lang));

INSERT INTO Language (Name, Icon, DisplayOrder, Lang) VALUES ('English', 'en.png', 1, 'en');

INSERT INTO UserOption (Category, Name, DisplayName, DataType, Value, EnumType, DisplayOrder, Lang, ToolTip, DefaultValue, Platform) VALUES
 ('Compiler', 'Compiler', 'Compiler', 'file', '', NULL, 10, 'en', 'The MQL4 compiler (mql.exe)', '', 'mt4'),
 ('Compiler', 'Include Folder', 'Include Folder', 'folder', '', NULL, 11, 'en', 'The MQL4 include folder', '', 'mt4'),
 ('Compiler', 'Compiler Flags', 'Compiler Flags', 'string', '', NULL, 12, 'en', 'More flags for the compiler', '', 'mt4'),
 ('Compiler', 'FunctionalTestFolder', 'Functional Test Folder', 'folder', '', NULL, 0, 'en', 'The functional tests', '', 'mt4'),
 ('Platform', 'platform', 'EA Folder', 'folder', '', NULL, 20, 'en', 'Where the EA is written and compiled', '', 'mt4'),
 ('Platform', 'EAOutput', 'EA Output Folder', 'folder', '', NULL, 21, 'en', 'Where the built EA is copied', '', 'mt4'),
 ('Platform', 'AllPlatforms', 'Copy to all MT4 platforms', 'enum', 'false', 'truefalse', 22, 'en', 'Copy the EA to the Experts folder of every MT4 platform', 'false', 'mt4'),
 ('Expert Advisor', 'EAComment', 'EA Comment', 'string', '"AI EA Builder for MT4"', NULL, 30, 'en', 'The chart comment of the EA', '"AI EA Builder for MT4"', 'mt4');

INSERT INTO Enumeration (Platform, Name, Value, EnumType, DisplayOrder, UserValue) VALUES
 ('mt4', 'truefalse', 'true', 'dalsafen', 1, 'true'),
 ('mt4', 'truefalse', 'false', 'dalsafen', 2, 'false'),
 ('mt4', 'prices', 'PRICE_CLOSE', 'metaquotes', 1, '0'),
 ('mt4', 'prices', 'PRICE_OPEN', 'metaquotes', 2, '1'),
 ('mt4', 'prices', 'PRICE_HIGH', 'metaquotes', 3, '2'),
 ('mt4', 'prices', 'PRICE_LOW', 'metaquotes', 4, '3'),
 ('mt4', 'prices', 'PRICE_MEDIAN', 'metaquotes', 5, '4'),
 ('mt4', 'prices', 'PRICE_TYPICAL', 'metaquotes', 6, '5'),
 ('mt4', 'prices', 'PRICE_WEIGHTED', 'metaquotes', 7, '6'),
 ('mt4', 'bar', 'Open[1]', 'metaquotes', 1, 'Open[1]'),
 ('mt4', 'bar', 'High[1]', 'metaquotes', 2, 'High[1]'),
 ('mt4', 'bar', 'Low[1]', 'metaquotes', 3, 'Low[1]'),
 ('mt4', 'bar', 'Close[1]', 'metaquotes', 4, 'Close[1]'),
 ('mt4', 'bar', 'Volume[1]', 'metaquotes', 5, 'Volume[1]'),
 ('mt4', 'timeframe', 'PERIOD_CURRENT', 'metaquotes', 1, '0'),
 ('mt4', 'timeframe', 'PERIOD_M1', 'metaquotes', 2, '1'),
 ('mt4', 'timeframe', 'PERIOD_H1', 'metaquotes', 3, '60'),
 ('mt4', 'timeframe', 'PERIOD_D1', 'metaquotes', 4, '1440'),
 ('mt4', 'direction', 'DIRECTION_BUY', 'user', 1, '1'),
 ('mt4', 'direction', 'DIRECTION_SELL', 'user', 2, '2');

INSERT INTO ReservedWord (Platform, Value) VALUES ('mt4', 'bool'), ('mt4', 'break'), ('mt4', 'case'), ('mt4', 'char'), ('mt4', 'class'), ('mt4', 'color'),
 ('mt4', 'const'), ('mt4', 'continue'), ('mt4', 'datetime'), ('mt4', 'default'), ('mt4', 'delete'), ('mt4', 'double'), ('mt4', 'else'), ('mt4', 'enum'),
 ('mt4', 'extern'), ('mt4', 'false'), ('mt4', 'for'), ('mt4', 'if'), ('mt4', 'input'), ('mt4', 'int'), ('mt4', 'long'), ('mt4', 'new'), ('mt4', 'return'),
 ('mt4', 'short'), ('mt4', 'sizeof'), ('mt4', 'static'), ('mt4', 'string'), ('mt4', 'struct'), ('mt4', 'switch'), ('mt4', 'this'), ('mt4', 'true'),
 ('mt4', 'uchar'), ('mt4', 'uint'), ('mt4', 'ulong'), ('mt4', 'ushort'), ('mt4', 'void'), ('mt4', 'while');

INSERT INTO ToolBox (Name, Tooltip, Tag, Image, Type, DisplayOrder, Lang) VALUES
 ('Logic', 'A true/false branch', 'logic', 'logic.png', 'element', 1, 'en'),
 ('Function', 'A function call', 'function', 'function.png', 'element', 2, 'en'),
 ('Variable', 'A variable assignment', 'variable', 'variable.png', 'element', 3, 'en'),
 ('Loop', 'A for or while loop', 'loop', 'loop.png', 'element', 4, 'en'),
 ('End', 'Return from the drawing', 'end', 'end.png', 'element', 5, 'en');

INSERT INTO Panel (ToolboxTag, Name, Image, DisplayOrder, ToolTip, Tag, RichText, PanelType, Lang) VALUES
 ('logic', 'Logic', 'logic.png', 1, 'Configure the conditions', 'panel-logic', 'If the conditions hold, the True row runs, else the False row.', 'conditions', 'en'),
 ('function', 'Function', 'function.png', 2, 'Configure the parameters', 'panel-function', 'The parameters of the function call.', 'parameters', 'en');

INSERT INTO TreeView (GroupName, MenuNames, ImageName, DisplayOrder, ToolTip, Lang, NonDisplayName) VALUES
 ('function', 'System Functions', 'function.png', 1, 'The functions of the system', 'en', 'treeview-function'),
 ('function', 'Indicators', 'indicator.png', 2, 'The indicators of MT4', 'en', 'treeview-function'),
 ('function', 'Custom Indicators', 'indicator.png', 3, 'The custom indicators', 'en', 'treeview-function'),
 ('variable', 'System Variables', 'variable.png', 4, 'The variables of the system', 'en', 'treeview-variable'),
 ('logic', 'System Logics', 'logic.png', 5, 'The logics of the system', 'en', 'treeview-logic'),
 ('loop', 'System Loops', 'loop.png', 6, 'The loops of the system', 'en', 'treeview-loop');

INSERT INTO DrawingPadNode (NodeId, RowId, Color, Width, Rounded, ElementType, HeightOverride, ImageName) VALUES
 (1, 1, 'LightGreen', 120, 1, 'start', 0, 'start.png'),
 (2, 2, 'LightBlue', 140, 0, 'logic', 0, 'logic.png'),
 (3, 1, 'LightYellow', 140, 0, 'function', 0, 'function.png'),
 (4, 1, 'LightGray', 140, 0, 'variable', 0, 'variable.png'),
 (5, 3, 'LightPink', 120, 1, 'end', 0, 'end.png'),
 (6, 1, 'Lavender', 140, 0, 'loop', 0, 'loop.png');

INSERT INTO DrawingPadNodeRow (RowId, RowNumber, InText, OutText, Lang, InternalName) VALUES
 (1, 0, '', 'Next', 'en', 'next'),
 (2, 0, '', 'True', 'en', 'true'),
 (2, 1, '', 'False', 'en', 'false'),
 (3, 0, 'Return', '', 'en', 'return');

INSERT INTO Context (GroupName, Name, Image, RangeId, BeginGroup, Lang, Id, DisplayOrder, Tag) VALUES
 ('drawingpad', 'Delete', 'delete.png', 0, 0, 'en', 1, 1, 'delete'),
 ('drawingpad', 'Properties', 'properties.png', 0, 1, 'en', 2, 2, 'properties');

INSERT INTO Command (Type, Name, Image, Lang, Id, DisplayOrder, Items, Tag, ToolTip) VALUES
 ('button', 'New System', 'new.png', 'en', 1, 1, '', 'newsystem', 'Create a new system'),
 ('button', 'Build', 'build.png', 'en', 2, 2, '', 'build', 'Build the Expert Advisor of the selected system'),
 ('button', 'Export', 'export.png', 'en', 3, 3, '', 'export', 'Export the selected system');

INSERT INTO WelcomeIcon (IconType, Name, DisplayName, Image, IconText, ToolTipCaption, ToolTipText, Position, SystemType, ElementGuid, Lang) VALUES
 ('command', 'newsystem', 'New System', 'new.png', 'New System', 'New System', 'Create a new trading system', '1', 'system', '', 'en');

INSERT INTO HowTo (Title, Tag, ToolTip, Type, Link, HelpLink, DisplayOrder, Image, Lang) VALUES
 ('Build an Expert Advisor', 'build', 'Draw the system, then Build', 'help', '', 'build.html', 1, 'build.png', 'en');
