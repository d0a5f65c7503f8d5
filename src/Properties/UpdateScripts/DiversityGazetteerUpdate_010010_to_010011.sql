-- 01.00.11: notes on names and places
ALTER TABLE [dbo].[GeoName] ADD [Notes] nvarchar(max) NULL
GO
ALTER TABLE [dbo].[GeoPlace] ADD [Notes] nvarchar(max) NULL
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.11'
END
GO
