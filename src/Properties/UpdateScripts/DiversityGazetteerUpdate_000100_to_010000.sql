-- DiversityGazetteer 01.00.00: places, their names, projects and the users of the projects
CREATE TABLE [dbo].[GeoPlace] (
    [PlaceID] int IDENTITY(1,1) NOT NULL,
    [PlaceType] nvarchar(50) NULL,
    [Geography] geography NULL,
    -- the name shown for the place; no foreign key: deleting that name must not be refused (trigger trgDelGeoName, 01.00.05)
    [PreferredNameID] int NULL,
    -- the place above this one; no foreign key: deleting the superior place must not be refused (trigger trgDelGeoPlace, 01.00.05)
    [SuperiorPlaceID] int NULL,
    [LogInsertedBy] nvarchar(128) NULL CONSTRAINT [DF_GeoPlace_LogInsertedBy] DEFAULT (SUSER_SNAME()),
    [LogInsertedWhen] datetime NULL CONSTRAINT [DF_GeoPlace_LogInsertedWhen] DEFAULT (GETDATE()),
    [LogUpdatedBy] nvarchar(128) NULL CONSTRAINT [DF_GeoPlace_LogUpdatedBy] DEFAULT (SUSER_SNAME()),
    [LogUpdatedWhen] datetime NULL CONSTRAINT [DF_GeoPlace_LogUpdatedWhen] DEFAULT (GETDATE()),
    CONSTRAINT [PK_GeoPlace] PRIMARY KEY CLUSTERED ([PlaceID])
)
GO
CREATE TABLE [dbo].[GeoName] (
    [NameID] int IDENTITY(1,1) NOT NULL,
    [PlaceID] int NOT NULL,
    [Name] nvarchar(255) NOT NULL,
    [LanguageCode] nvarchar(10) NULL,
    [LogInsertedBy] nvarchar(128) NULL CONSTRAINT [DF_GeoName_LogInsertedBy] DEFAULT (SUSER_SNAME()),
    [LogInsertedWhen] datetime NULL CONSTRAINT [DF_GeoName_LogInsertedWhen] DEFAULT (GETDATE()),
    [LogUpdatedBy] nvarchar(128) NULL CONSTRAINT [DF_GeoName_LogUpdatedBy] DEFAULT (SUSER_SNAME()),
    [LogUpdatedWhen] datetime NULL CONSTRAINT [DF_GeoName_LogUpdatedWhen] DEFAULT (GETDATE()),
    CONSTRAINT [PK_GeoName] PRIMARY KEY CLUSTERED ([NameID]),
    CONSTRAINT [FK_GeoName_GeoPlace] FOREIGN KEY ([PlaceID]) REFERENCES [dbo].[GeoPlace] ([PlaceID]) ON DELETE CASCADE
)
GO
-- the projects, as kept by the project module
CREATE TABLE [dbo].[ProjectProxy] (
    [ProjectID] int NOT NULL,
    [Project] nvarchar(255) NOT NULL,
    CONSTRAINT [PK_ProjectProxy] PRIMARY KEY CLUSTERED ([ProjectID])
)
GO
-- the projects a database user (USER_NAME()) works in
CREATE TABLE [dbo].[ProjectUser] (
    [LoginName] nvarchar(128) NOT NULL,
    [ProjectID] int NOT NULL,
    CONSTRAINT [PK_ProjectUser] PRIMARY KEY CLUSTERED ([LoginName], [ProjectID]),
    CONSTRAINT [FK_ProjectUser_ProjectProxy] FOREIGN KEY ([ProjectID]) REFERENCES [dbo].[ProjectProxy] ([ProjectID]) ON DELETE CASCADE
)
GO
-- the projects a name belongs to
CREATE TABLE [dbo].[GeoProject] (
    [NameID] int NOT NULL,
    [ProjectID] int NOT NULL,
    CONSTRAINT [PK_GeoProject] PRIMARY KEY CLUSTERED ([NameID], [ProjectID]),
    CONSTRAINT [FK_GeoProject_GeoName] FOREIGN KEY ([NameID]) REFERENCES [dbo].[GeoName] ([NameID]) ON DELETE CASCADE,
    CONSTRAINT [FK_GeoProject_ProjectProxy] FOREIGN KEY ([ProjectID]) REFERENCES [dbo].[ProjectProxy] ([ProjectID]) ON DELETE CASCADE
)
GO
CREATE FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.00'
END
GO
