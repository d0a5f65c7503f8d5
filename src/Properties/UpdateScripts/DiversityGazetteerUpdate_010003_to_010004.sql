-- 01.00.04: the update log of places and names
CREATE TRIGGER [dbo].[trgUpdGeoPlace] ON [dbo].[GeoPlace] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE GP SET GP.LogUpdatedBy = SUSER_SNAME(), GP.LogUpdatedWhen = GETDATE()
    FROM [dbo].[GeoPlace] GP INNER JOIN inserted I ON I.PlaceID = GP.PlaceID;
END
GO
CREATE TRIGGER [dbo].[trgUpdGeoName] ON [dbo].[GeoName] AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE GN SET GN.LogUpdatedBy = SUSER_SNAME(), GN.LogUpdatedWhen = GETDATE()
    FROM [dbo].[GeoName] GN INNER JOIN inserted I ON I.NameID = GN.NameID;
END
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.04'
END
GO
