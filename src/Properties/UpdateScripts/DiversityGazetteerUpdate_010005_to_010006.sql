-- 01.00.06: indexes for the search and the hierarchy
CREATE NONCLUSTERED INDEX [IX_GeoName_PlaceID] ON [dbo].[GeoName] ([PlaceID])
GO
CREATE NONCLUSTERED INDEX [IX_GeoName_Name] ON [dbo].[GeoName] ([Name])
GO
CREATE NONCLUSTERED INDEX [IX_GeoPlace_SuperiorPlaceID] ON [dbo].[GeoPlace] ([SuperiorPlaceID])
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.06'
END
GO
