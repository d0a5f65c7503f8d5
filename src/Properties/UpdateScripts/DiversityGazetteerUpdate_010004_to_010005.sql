-- 01.00.05: deleting a name or a place leaves no reference to it behind
-- a deleted preferred name hands its role to the first remaining name of the place
CREATE TRIGGER [dbo].[trgDelGeoName] ON [dbo].[GeoName] AFTER DELETE
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE GP SET GP.PreferredNameID = (SELECT MIN(GN.NameID) FROM [dbo].[GeoName] GN WHERE GN.PlaceID = GP.PlaceID)
    FROM [dbo].[GeoPlace] GP INNER JOIN deleted D ON D.NameID = GP.PreferredNameID;
END
GO
-- the inferior places of a deleted place lose their superior place
CREATE TRIGGER [dbo].[trgDelGeoPlace] ON [dbo].[GeoPlace] AFTER DELETE
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE GP SET GP.SuperiorPlaceID = NULL
    FROM [dbo].[GeoPlace] GP INNER JOIN deleted D ON D.PlaceID = GP.SuperiorPlaceID;
END
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.05'
END
GO
