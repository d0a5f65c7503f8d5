-- 01.00.02: the list of languages by ISO 639-1 code (choice boxes of the language)
CREATE TABLE [dbo].[GeoLanguageCode_Enum] (
    [Code] nvarchar(10) NOT NULL,
    [DisplayText] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_GeoLanguageCode_Enum] PRIMARY KEY CLUSTERED ([Code])
)
GO
INSERT INTO [dbo].[GeoLanguageCode_Enum] ([Code], [DisplayText]) VALUES
    (N'ar', N'Arabic'),
    (N'bg', N'Bulgarian'),
    (N'cs', N'Czech'),
    (N'da', N'Danish'),
    (N'de', N'German'),
    (N'el', N'Greek'),
    (N'en', N'English'),
    (N'es', N'Spanish'),
    (N'et', N'Estonian'),
    (N'fi', N'Finnish'),
    (N'fr', N'French'),
    (N'ga', N'Irish'),
    (N'he', N'Hebrew'),
    (N'hr', N'Croatian'),
    (N'hu', N'Hungarian'),
    (N'is', N'Icelandic'),
    (N'it', N'Italian'),
    (N'ja', N'Japanese'),
    (N'ko', N'Korean'),
    (N'la', N'Latin'),
    (N'lt', N'Lithuanian'),
    (N'lv', N'Latvian'),
    (N'nl', N'Dutch'),
    (N'no', N'Norwegian'),
    (N'pl', N'Polish'),
    (N'pt', N'Portuguese'),
    (N'ro', N'Romanian'),
    (N'ru', N'Russian'),
    (N'sk', N'Slovak'),
    (N'sl', N'Slovenian'),
    (N'sr', N'Serbian'),
    (N'sv', N'Swedish'),
    (N'tr', N'Turkish'),
    (N'uk', N'Ukrainian'),
    (N'zh', N'Chinese')
GO
ALTER TABLE [dbo].[GeoName] ADD CONSTRAINT [FK_GeoName_GeoLanguageCode_Enum] FOREIGN KEY ([LanguageCode]) REFERENCES [dbo].[GeoLanguageCode_Enum] ([Code])
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.02'
END
GO
