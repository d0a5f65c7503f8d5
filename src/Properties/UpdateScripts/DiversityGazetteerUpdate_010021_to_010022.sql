-- 01.00.22: further place types of a place and further languages of a name
CREATE TABLE [dbo].[GeoPlaceType] (
    [PlaceID] int NOT NULL,
    [PlaceType] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_GeoPlaceType] PRIMARY KEY CLUSTERED ([PlaceID], [PlaceType]),
    CONSTRAINT [FK_GeoPlaceType_GeoPlace] FOREIGN KEY ([PlaceID]) REFERENCES [dbo].[GeoPlace] ([PlaceID]) ON DELETE CASCADE,
    CONSTRAINT [FK_GeoPlaceType_GeoPlaceType_Enum] FOREIGN KEY ([PlaceType]) REFERENCES [dbo].[GeoPlaceType_Enum] ([Code])
)
GO
CREATE TABLE [dbo].[GeoNameLanguage] (
    [NameID] int NOT NULL,
    [LanguageCode] nvarchar(10) NOT NULL,
    CONSTRAINT [PK_GeoNameLanguage] PRIMARY KEY CLUSTERED ([NameID], [LanguageCode]),
    CONSTRAINT [FK_GeoNameLanguage_GeoName] FOREIGN KEY ([NameID]) REFERENCES [dbo].[GeoName] ([NameID]) ON DELETE CASCADE,
    CONSTRAINT [FK_GeoNameLanguage_GeoLanguageCode_Enum] FOREIGN KEY ([LanguageCode]) REFERENCES [dbo].[GeoLanguageCode_Enum] ([Code])
)
GO
GRANT INSERT, UPDATE, DELETE ON [dbo].[GeoPlaceType] TO [DiversityGazetteerEditor]
GO
GRANT INSERT, UPDATE, DELETE ON [dbo].[GeoNameLanguage] TO [DiversityGazetteerEditor]
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.22'
END
GO
