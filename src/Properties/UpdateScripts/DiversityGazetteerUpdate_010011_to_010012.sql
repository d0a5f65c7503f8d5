-- 01.00.12: the roles: DiversityGazetteerUser reads, DiversityGazetteerEditor also edits places and names
IF NOT EXISTS (SELECT * FROM sys.database_principals WHERE name = N'DiversityGazetteerUser' AND type = 'R')
    CREATE ROLE [DiversityGazetteerUser]
GO
IF NOT EXISTS (SELECT * FROM sys.database_principals WHERE name = N'DiversityGazetteerEditor' AND type = 'R')
    CREATE ROLE [DiversityGazetteerEditor]
GO
IF IS_ROLEMEMBER(N'DiversityGazetteerUser', N'DiversityGazetteerEditor') = 0
    ALTER ROLE [DiversityGazetteerUser] ADD MEMBER [DiversityGazetteerEditor]
GO
GRANT SELECT ON SCHEMA::[dbo] TO [DiversityGazetteerUser]
GO
GRANT EXECUTE ON [dbo].[Version] TO [DiversityGazetteerUser]
GO
GRANT INSERT, UPDATE, DELETE ON [dbo].[GeoPlace] TO [DiversityGazetteerEditor]
GO
GRANT INSERT, UPDATE, DELETE ON [dbo].[GeoName] TO [DiversityGazetteerEditor]
GO
GRANT INSERT, UPDATE, DELETE ON [dbo].[GeoProject] TO [DiversityGazetteerEditor]
GO
GRANT INSERT, UPDATE, DELETE ON [dbo].[GeoCache] TO [DiversityGazetteerEditor]
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.12'
END
GO
