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
    SELECT bug_id, title, priority, created FROM bugs WHERE bug_id = @bug_id
GO
