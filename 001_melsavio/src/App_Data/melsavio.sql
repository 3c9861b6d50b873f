-- melsavio's database: the tables and the procedure that the site reads and writes.
-- Plain T-SQL; batches are split by GO lines.
CREATE TABLE Category_Info (
    Category_ID int NOT NULL PRIMARY KEY,
    Category_Caption nvarchar(200) NULL
)
GO
CREATE TABLE Source_Info (
    Source_ID int NOT NULL PRIMARY KEY,
    Source_Caption nvarchar(200) NULL,
    Source_IsActive bit NOT NULL DEFAULT 1
)
GO
-- Source_Rss_IntervalRead is in minutes. Source_Rss_LastRead is never NULL, because
-- objSourceRSS.list only picks a feed whose last read is older than its interval.
CREATE TABLE Source_Rss (
    Source_Rss_ID int NOT NULL PRIMARY KEY,
    Source_ID int NOT NULL,
    Lan_ID int NOT NULL,
    Category_ID int NOT NULL,
    Source_Rss_Url nvarchar(1000) NOT NULL,
    Source_Rss_IsActive bit NOT NULL DEFAULT 1,
    Source_Rss_IntervalRead int NOT NULL DEFAULT 15,
    Source_Rss_LastRead datetime NOT NULL DEFAULT '2000-01-01T00:00:00.000'
)
GO
CREATE TABLE News_Info (
    News_Uni_ID uniqueidentifier NOT NULL DEFAULT (NEWID()) PRIMARY KEY,
    Status_ID int NOT NULL,
    Source_ID int NOT NULL,
    Source_Caption nvarchar(200) NULL,
    Category_ID int NOT NULL,
    Category_Caption nvarchar(200) NULL,
    Lan_ID int NOT NULL,
    News_ID bigint NOT NULL,
    News_Title nvarchar(1000) NULL,
    News_Lead nvarchar(max) NULL,
    News_Body nvarchar(max) NULL,
    News_Url nvarchar(1000) NULL,
    News_Publish datetime NOT NULL,
    News_Attached nvarchar(max) NULL,
    Create_Date datetime NOT NULL DEFAULT (GETDATE()),
    Modify_Date datetime NOT NULL DEFAULT (GETDATE())
)
GO
-- Stores an article with status 30100, the status every list reads, unless News_Info already
-- holds that source's article number: get_news meets the same feed items on every run.
CREATE PROCEDURE News_Add
    @SourceID int, @SourceCaption nvarchar(200), @CategoryID int, @CategoryCaption nvarchar(200),
    @LanID int, @NewsID bigint, @NewsTitle nvarchar(1000), @NewsUrl nvarchar(1000), @NewsPublish datetime
AS
INSERT INTO News_Info (Status_ID, Source_ID, Source_Caption, Category_ID, Category_Caption, Lan_ID, News_ID, News_Title, News_Url, News_Publish)
SELECT 30100, @SourceID, @SourceCaption, @CategoryID, @CategoryCaption, @LanID, @NewsID, @NewsTitle, @NewsUrl, @NewsPublish
WHERE NOT EXISTS (SELECT 1 FROM News_Info WHERE Source_ID = @SourceID AND News_ID = @NewsID)
GO
