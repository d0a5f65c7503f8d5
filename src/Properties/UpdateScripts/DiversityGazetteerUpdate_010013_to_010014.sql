-- 01.00.14: place types of the landscape
INSERT INTO [dbo].[GeoPlaceType_Enum] ([Code], [DisplayText], [DisplayOrder]) VALUES
    (N'island', N'Island', 200),
    (N'archipelago', N'Archipelago', 210),
    (N'peninsula', N'Peninsula', 220),
    (N'mountain range', N'Mountain range', 230),
    (N'mountain', N'Mountain', 240),
    (N'valley', N'Valley', 250),
    (N'river', N'River', 260),
    (N'lake', N'Lake', 270),
    (N'bay', N'Bay', 280),
    (N'forest', N'Forest', 290),
    (N'protected area', N'Protected area', 300)
GO
ALTER FUNCTION [dbo].[Version] ()
RETURNS nvarchar(8)
AS
BEGIN
    RETURN '01.00.14'
END
GO
