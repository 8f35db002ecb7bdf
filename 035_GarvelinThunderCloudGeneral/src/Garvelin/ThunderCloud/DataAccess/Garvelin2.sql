-- Schema of the ThunderCloud database (Garvelin2Entities) for SQLite. The live-comms host runs
-- this file when the database file does not exist yet. Guids are stored as text (BinaryGUID=False
-- in the connection string), dates as ISO 8601 text, booleans as 0/1.

CREATE TABLE Users (Id INTEGER PRIMARY KEY, UserName TEXT, EmailAddress TEXT, Country TEXT, Device INTEGER NOT NULL DEFAULT 0);
CREATE TABLE UserSubscriptions (Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, SubscriptionId INTEGER NOT NULL, ValidFrom TEXT NOT NULL, ValidTo TEXT NOT NULL);
CREATE TABLE Subscriptions (Id INTEGER PRIMARY KEY, Active INTEGER NOT NULL, Period INTEGER NOT NULL, SubscriptionTypeId INTEGER NOT NULL);
CREATE TABLE SubscriptionTypes (Id INTEGER PRIMARY KEY);
CREATE TABLE WebsiteSettings (Id INTEGER PRIMARY KEY, Auth1 TEXT, Auth2 TEXT);

CREATE TABLE GroupTypes (Id INTEGER PRIMARY KEY);
CREATE TABLE Groups (Id INTEGER PRIMARY KEY, Name TEXT, TypeId INTEGER NOT NULL, Uid TEXT NOT NULL);
CREATE TABLE GroupUsers (Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, GroupId INTEGER NOT NULL);

CREATE TABLE Supergroups (Id INTEGER PRIMARY KEY);
CREATE TABLE SupergroupUsers (Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, SupergroupId INTEGER NOT NULL, ClassId INTEGER NOT NULL);
CREATE TABLE SupergroupSuperusers (Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, SupergroupId INTEGER NOT NULL);
CREATE TABLE SupergroupClasses (Id INTEGER PRIMARY KEY, SupergroupId INTEGER NOT NULL, ClassName TEXT, Uid TEXT NOT NULL);
CREATE TABLE SupergroupSets (Id INTEGER PRIMARY KEY, SupergroupId INTEGER NOT NULL, Name TEXT, LocationGroupId INTEGER NOT NULL, DrawingGroupId INTEGER NOT NULL, AnnotationGroupId INTEGER NOT NULL, DefaultClassId INTEGER NOT NULL, Uid TEXT NOT NULL, Deleted INTEGER, CreatedDate TEXT NOT NULL);
CREATE TABLE SupergroupSetUsers (Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, SetId INTEGER NOT NULL);
CREATE TABLE SharedClasses (Id INTEGER PRIMARY KEY, SupergroupId INTEGER NOT NULL, ToSupergroupId INTEGER NOT NULL, FromSupergroupClassId INTEGER NOT NULL);
CREATE TABLE UserLevels (Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, UserLevel1 INTEGER NOT NULL);

CREATE TABLE UserFileCategories (Id INTEGER PRIMARY KEY, Name TEXT, ServerLocation TEXT, Shared INTEGER NOT NULL);
CREATE TABLE UserFiles (Uid TEXT PRIMARY KEY, RefUid TEXT NOT NULL, UserId INTEGER NOT NULL, CategoryId INTEGER NOT NULL, Path TEXT, Name TEXT, MD5 TEXT, Size INTEGER NOT NULL, Updated TEXT NOT NULL, Deleted INTEGER NOT NULL);
CREATE TABLE SharedUserFiles (Uid TEXT PRIMARY KEY, RefUid TEXT NOT NULL, GroupId INTEGER NOT NULL, CategoryId INTEGER NOT NULL, Name TEXT, MD5 TEXT, Size INTEGER NOT NULL, Updated TEXT NOT NULL, Deleted INTEGER NOT NULL, Originator INTEGER NOT NULL, OriginatorName TEXT, Shared TEXT NOT NULL);

-- Group types named by the code: 2 location, 3 drawing (whiteboard), 4 annotation
INSERT INTO GroupTypes (Id) VALUES (2), (3), (4);

-- User file categories the client's document sync keeps (DocumentManager): its name, the folder of
-- the client's data folder it goes to, and whether the user's group shares it
INSERT INTO UserFileCategories (Id, Name, ServerLocation, Shared) VALUES (1, 'Documents', 'UserDocuments', 0), (2, 'SharedDocuments', 'UserDocuments/Shared', 1), (3, 'LocalRoutes', 'LocalRoutes', 0), (4, 'FlightLogs', 'FlightLogs', 0);
