-- Settings of the connected device.
CREATE TABLE SystemSettings (key TEXT PRIMARY KEY, value TEXT);
