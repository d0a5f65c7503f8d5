-- 01.00.25: settings of the database; HierarchyIncludesContinent: 1 = the cached hierarchies run up to the continent, 0 = they end at the country
CREATE TABLE [dbo].[GeoSetting] (
    [Setting] nvarchar(50) NOT NULL,
    [Value] nvarchar(255) NOT NULL,
    CONSTRAINT [PK_GeoSetting] PRIMARY KEY CLUSTERED ([Setting])
)
GO
INSERT INTO [dbo].[GeoSetting] ([Setting], [Value]) VALUES (N'HierarchyIncludesContinent', N'0')
GO
GRANT UPDATE ON [dbo].[GeoSetting] TO [DiversityGazetteerEditor]
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.25'
END
GO
