-- The user's own waypoints.
CREATE TABLE UserWaypoint (userWayPointId INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, ident TEXT, frequency NUMERIC,
    latitude REAL, longitude REAL, altitude REAL);
CREATE INDEX idx_UserWaypoint ON UserWaypoint (latitude, longitude);
