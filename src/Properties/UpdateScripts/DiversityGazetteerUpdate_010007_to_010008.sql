-- 01.00.08: the country and the region above a place, as found by the hierarchy cache update
ALTER TABLE [dbo].[GeoPlace] ADD
    [CountryPlaceID_Cache] int NULL,
    [RegionPlaceID_Cache] int NULL
GO
-- filling the cache columns is no change of the place
ALTER TRIGGER [dbo].[trgUpdGeoPlace] ON [dbo].[GeoPlace] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON;
    IF UPDATE(CountryPlaceID_Cache) OR UPDATE(RegionPlaceID_Cache)
        RETURN;
    UPDATE GP SET GP.LogUpdatedBy = SUSER_SNAME(), GP.LogUpdatedWhen = GETDATE()
    FROM [dbo].[GeoPlace] GP INNER JOIN inserted I ON I.PlaceID = GP.PlaceID;
END
GO
ALTER TRIGGER [dbo].[trgDelGeoPlace] ON [dbo].[GeoPlace] AFTER DELETE
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE GP SET GP.SuperiorPlaceID = NULL
    FROM [dbo].[GeoPlace] GP INNER JOIN deleted D ON D.PlaceID = GP.SuperiorPlaceID;
    UPDATE GP SET GP.CountryPlaceID_Cache = NULL
    FROM [dbo].[GeoPlace] GP INNER JOIN deleted D ON D.PlaceID = GP.CountryPlaceID_Cache;
    UPDATE GP SET GP.RegionPlaceID_Cache = NULL
    FROM [dbo].[GeoPlace] GP INNER JOIN deleted D ON D.PlaceID = GP.RegionPlaceID_Cache;
END
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.08'
END
GO
