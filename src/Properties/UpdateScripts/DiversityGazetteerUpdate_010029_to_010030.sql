-- 01.00.30: further languages
INSERT INTO [dbo].[GeoLanguageCode_Enum] ([Code], [DisplayText]) VALUES
    (N'af', N'Afrikaans'),
    (N'az', N'Azerbaijani'),
    (N'be', N'Belarusian'),
    (N'bs', N'Bosnian'),
    (N'ca', N'Catalan'),
    (N'cy', N'Welsh'),
    (N'eu', N'Basque'),
    (N'fa', N'Persian'),
    (N'gl', N'Galician'),
    (N'hi', N'Hindi'),
    (N'hy', N'Armenian'),
    (N'id', N'Indonesian'),
    (N'ka', N'Georgian'),
    (N'kk', N'Kazakh'),
    (N'mk', N'Macedonian'),
    (N'mn', N'Mongolian'),
    (N'ms', N'Malay'),
    (N'mt', N'Maltese'),
    (N'sq', N'Albanian'),
    (N'sw', N'Swahili'),
    (N'th', N'Thai'),
    (N'vi', N'Vietnamese')
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.30'
END
GO
