-- The language database of the MT4 module: the translations of the user interface, by culture.
CREATE TABLE Translation (OriginalText NVARCHAR NOT NULL, TranslatedText NVARCHAR, ContextNotes NVARCHAR, Culture NVARCHAR NOT NULL, PRIMARY KEY (OriginalText, Culture));
