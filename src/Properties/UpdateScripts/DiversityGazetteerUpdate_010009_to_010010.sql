-- 01.00.10: the hierarchy list of a name, e.g. Munich, Bavaria, Germany
ALTER TABLE [dbo].[GeoName] ADD [HierarchyList] nvarchar(max) NULL
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.10'
END
GO
