-- The location database: countries and their cities (real coordinates).
-- The build makes Locations.db from this script with the sqlite3 command line tool.
-- Name columns use the NOCASE collation, which the program replaces with a Unicode-aware one
-- (SQLiteCaseInsensitiveCollation).
CREATE TABLE Countries (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL COLLATE NOCASE
);
CREATE TABLE Cities (
    Id INTEGER PRIMARY KEY,
    CountryId INTEGER NOT NULL REFERENCES Countries (Id),
    Name TEXT NOT NULL COLLATE NOCASE,
    ReducedName TEXT NOT NULL COLLATE NOCASE,
    Latitude REAL NOT NULL,
    Longitude REAL NOT NULL
);
CREATE INDEX IX_Cities_CountryId ON Cities (CountryId);
CREATE INDEX IX_Cities_ReducedName ON Cities (ReducedName);
BEGIN;
INSERT INTO Countries (Id, Name) VALUES (1, 'Romania');
INSERT INTO Countries (Id, Name) VALUES (2, 'Hungary');
INSERT INTO Countries (Id, Name) VALUES (3, 'Germany');
INSERT INTO Countries (Id, Name) VALUES (4, 'Austria');
INSERT INTO Countries (Id, Name) VALUES (5, 'France');
INSERT INTO Countries (Id, Name) VALUES (6, 'Italy');
INSERT INTO Countries (Id, Name) VALUES (7, 'Spain');
INSERT INTO Countries (Id, Name) VALUES (8, 'United Kingdom');
INSERT INTO Countries (Id, Name) VALUES (9, 'United States');
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (1, 1, 'Timisoara', 'timisoara', 45.7489, 21.2087);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (2, 1, 'București', 'bucuresti', 44.4268, 26.1025);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (3, 1, 'Cluj-Napoca', 'clujnapoca', 46.7712, 23.6236);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (4, 1, 'Iași', 'iasi', 47.1585, 27.6014);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (5, 1, 'Brașov', 'brasov', 45.6427, 25.5887);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (6, 1, 'Constanța', 'constanta', 44.1598, 28.6348);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (7, 1, 'Arad', 'arad', 46.1866, 21.3123);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (8, 2, 'Budapest', 'budapest', 47.4979, 19.0402);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (9, 2, 'Szeged', 'szeged', 46.253, 20.1414);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (10, 2, 'Pécs', 'pecs', 46.0727, 18.2323);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (11, 2, 'Debrecen', 'debrecen', 47.5316, 21.6273);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (12, 2, 'Győr', 'gyor', 47.6875, 17.6504);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (13, 3, 'Berlin', 'berlin', 52.52, 13.405);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (14, 3, 'München', 'munchen', 48.1351, 11.582);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (15, 3, 'Köln', 'koln', 50.9375, 6.9603);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (16, 3, 'Hamburg', 'hamburg', 53.5511, 9.9937);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (17, 3, 'Frankfurt am Main', 'frankfurt am main', 50.1109, 8.6821);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (18, 3, 'Düsseldorf', 'dusseldorf', 51.2277, 6.7735);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (19, 4, 'Wien', 'wien', 48.2082, 16.3738);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (20, 4, 'Salzburg', 'salzburg', 47.8095, 13.055);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (21, 4, 'Graz', 'graz', 47.0707, 15.4395);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (22, 4, 'Innsbruck', 'innsbruck', 47.2692, 11.4041);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (23, 5, 'Paris', 'paris', 48.8566, 2.3522);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (24, 5, 'Lyon', 'lyon', 45.764, 4.8357);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (25, 5, 'Marseille', 'marseille', 43.2965, 5.3698);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (26, 5, 'Nice', 'nice', 43.7102, 7.262);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (27, 5, 'Besançon', 'besancon', 47.2378, 6.0241);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (28, 5, 'Orléans', 'orleans', 47.903, 1.9093);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (29, 6, 'Roma', 'roma', 41.9028, 12.4964);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (30, 6, 'Milano', 'milano', 45.4642, 9.19);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (31, 6, 'Napoli', 'napoli', 40.8518, 14.2681);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (32, 6, 'Torino', 'torino', 45.0703, 7.6869);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (33, 6, 'Venezia', 'venezia', 45.4408, 12.3155);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (34, 7, 'Madrid', 'madrid', 40.4168, -3.7038);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (35, 7, 'Barcelona', 'barcelona', 41.3874, 2.1686);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (36, 7, 'Sevilla', 'sevilla', 37.3891, -5.9845);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (37, 7, 'Málaga', 'malaga', 36.7213, -4.4214);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (38, 7, 'A Coruña', 'a coruna', 43.3623, -8.4115);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (39, 8, 'London', 'london', 51.5074, -0.1278);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (40, 8, 'Manchester', 'manchester', 53.4808, -2.2426);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (41, 8, 'Edinburgh', 'edinburgh', 55.9533, -3.1883);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (42, 8, 'Cardiff', 'cardiff', 51.4816, -3.1791);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (43, 9, 'New York', 'new york', 40.7128, -74.006);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (44, 9, 'Los Angeles', 'los angeles', 34.0522, -118.2437);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (45, 9, 'Chicago', 'chicago', 41.8781, -87.6298);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (46, 9, 'Paris', 'paris', 33.6609, -95.5555);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (47, 9, 'Portland', 'portland', 45.5152, -122.6784);
INSERT INTO Cities (Id, CountryId, Name, ReducedName, Latitude, Longitude) VALUES (48, 9, 'Portland', 'portland', 43.6591, -70.2568);
COMMIT;
