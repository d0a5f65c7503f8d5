-- 01.00.01: the list of place types (choice boxes of the place type)
CREATE TABLE [dbo].[GeoPlaceType_Enum] (
    [Code] nvarchar(50) NOT NULL,
    [DisplayText] nvarchar(50) NOT NULL,
    [DisplayOrder] int NOT NULL CONSTRAINT [DF_GeoPlaceType_Enum_DisplayOrder] DEFAULT (0),
    CONSTRAINT [PK_GeoPlaceType_Enum] PRIMARY KEY CLUSTERED ([Code])
)
GO
INSERT INTO [dbo].[GeoPlaceType_Enum] ([Code], [DisplayText], [DisplayOrder]) VALUES
    (N'continent', N'Continent', 10),
    (N'ocean', N'Ocean', 20),
    (N'sea', N'Sea', 30),
    (N'country', N'Country', 40),
    (N'region', N'Region', 50),
    (N'district', N'District', 60),
    (N'municipality', N'Municipality', 70),
    (N'city', N'City', 80),
    (N'town', N'Town', 90),
    (N'village', N'Village', 100),
    (N'locality', N'Locality', 110)
GO
ALTER TABLE [dbo].[GeoPlace] ADD CONSTRAINT [FK_GeoPlace_GeoPlaceType_Enum] FOREIGN KEY ([PlaceType]) REFERENCES [dbo].[GeoPlaceType_Enum] ([Code])
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.01'
END
GO
