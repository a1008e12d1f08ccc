CREATE TABLE bugs
(
    bug_id int IDENTITY PRIMARY KEY,
    title varchar(100) NOT NULL,
    priority int NOT NULL,
    created datetime NOT NULL
)
GO

CREATE PROCEDURE prApp_bugs_insert
    @title varchar(100),
    @priority int,
    @created datetime,
    @bug_id int OUTPUT
AS
    INSERT INTO bugs ( title, priority, created ) VALUES ( @title, @priority, @created )
    SET @bug_id = SCOPE_IDENTITY()
GO

CREATE PROC prApp_bugs_select
    @bug_id int
AS
    SELECT * FROM bugs WHERE bug_id = @bug_id
GO

CREATE PROC prApp_bugs_types
    @bit bit, @tinyint tinyint, @smallint smallint, @bigint bigint, @decimal decimal(10,2), @numeric numeric, @float float, @real real,
    @text text, @nchar nchar(10), @nvarchar nvarchar(50), @ntext ntext, @binary binary(16), @varbinary varbinary(100), @image image,
    @uniqueidentifier uniqueidentifier
AS
    RETURN 0
GO
