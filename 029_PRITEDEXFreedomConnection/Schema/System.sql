-- Chart series, their zoom levels (map groups) and tiles.
CREATE TABLE MAP_SERIES (MPS_ID INTEGER PRIMARY KEY, MPS_CODE TEXT);
CREATE TABLE MAP_GROUP (MPG_GROUP_ID INTEGER PRIMARY KEY, MPG_MPS_ID INTEGER, MPG_PIXEL_HEIGHT REAL, MPG_PIXEL_WIDTH REAL,
    MPG_ZOOM INTEGER, MPG_CODE TEXT, MPG_IMAGE_SOURCE TEXT);
CREATE TABLE MAP (MAP_Map_Id INTEGER PRIMARY KEY, MAP_File_Path TEXT, MAP_MPG_Group_Id INTEGER,
    MAP_Longitude_Left DECIMAL, MAP_Longitude_Right DECIMAL, MAP_Latitude_Top DECIMAL, MAP_Latitude_Bottom DECIMAL,
    MAP_Longitude_Left_Outer DECIMAL, MAP_Longitude_Right_Outer DECIMAL, MAP_Latitude_Top_Outer DECIMAL, MAP_Latitude_Bottom_Outer DECIMAL,
    MAP_Longitude_Left_Inner DECIMAL, MAP_Longitude_Right_Inner DECIMAL, MAP_Latitude_Top_Inner DECIMAL, MAP_Latitude_Bottom_Inner DECIMAL);
CREATE INDEX idx_MAP_tiles2 ON MAP (MAP_Map_Id, MAP_Latitude_Top_Outer, MAP_Latitude_Bottom_Outer, MAP_Longitude_Left_Outer, MAP_Longitude_Right_Outer);
CREATE TABLE MAP_GROUP_MAP (MGM_MPG_GROUP_ID INTEGER, MGM_MAP_ID INTEGER);
