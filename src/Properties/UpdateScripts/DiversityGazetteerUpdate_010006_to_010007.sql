-- 01.00.07: the hierarchy cache, one row per place (filled by Administration - Update hierarchy cache)
CREATE TABLE [dbo].[GeoCache] (
    [PlaceID] int NOT NULL,
    [Country] nvarchar(255) NULL,
    [HierarchyPlaceToCountry] nvarchar(max) NULL,
    [HierarchyCountryToPlace] nvarchar(max) NULL,
    CONSTRAINT [PK_GeoCache] PRIMARY KEY CLUSTERED ([PlaceID]),
    CONSTRAINT [FK_GeoCache_GeoPlace] FOREIGN KEY ([PlaceID]) REFERENCES [dbo].[GeoPlace] ([PlaceID]) ON DELETE CASCADE
)
GO
INSERT INTO [dbo].[GeoCache] ([PlaceID]) SELECT GP.PlaceID FROM [dbo].[GeoPlace] GP
GO
-- every new place gets its (empty) cache row
CREATE TRIGGER [dbo].[trgInsGeoPlace] ON [dbo].[GeoPlace] AFTER INSERT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [dbo].[GeoCache] ([PlaceID])
    SELECT I.PlaceID FROM inserted I WHERE NOT EXISTS (SELECT * FROM [dbo].[GeoCache] GC WHERE GC.PlaceID = I.PlaceID);
END
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.07'
END
GO
