-- 01.00.03: the source of imported places and names
ALTER TABLE [dbo].[GeoPlace] ADD
    [ExternalDatabaseID] int NULL,
    [ExternalNameID] nvarchar(255) NULL
GO
ALTER TABLE [dbo].[GeoName] ADD
    [ExternalDatabaseID] int NULL,
    [ExternalNameID] nvarchar(255) NULL
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.03'
END
GO
