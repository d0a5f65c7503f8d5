-- 01.00.15: spatial index for the search by coordinates and distance
CREATE SPATIAL INDEX [SIX_GeoPlace_Geography] ON [dbo].[GeoPlace] ([Geography]) USING GEOGRAPHY_AUTO_GRID
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.15'
END
GO
