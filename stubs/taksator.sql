-- Przykładowa baza programu Taksator (stand-in): zastępuje plik .mdb z danymi nadleśnictwa.
-- Tylko tabele i kolumny, które czyta model; dane zmyślone: dwa obręby (1 i 2), kilkanaście
-- wydzieleń, próbne powierzchnie z drzewami i warstwy inwentaryzacji wg klas wieku.
-- Plik bazy:  sqlite3 taksator.mdb < stubs/taksator.sql

-- wydzielenia
CREATE TABLE f_arodes (
    arodes_int_num INTEGER NOT NULL PRIMARY KEY,
    forest_district_nr INTEGER,
    area DOUBLE,
    vert_struct_cd VARCHAR(10),
    rotation_age INTEGER);

-- gatunki w wydzieleniach (species_nr 1 - gatunek panujący)
CREATE TABLE f_storey_species (
    arodes_int_num INTEGER NOT NULL,
    storey_nr INTEGER,
    species_nr INTEGER NOT NULL,
    species_cd VARCHAR(9),
    species_age INTEGER,
    part_cd INTEGER,
    breast_height DOUBLE,
    height DOUBLE,
    closure_cd VARCHAR(4),
    density_cd VARCHAR(7),
    PRIMARY KEY (arodes_int_num, species_nr));

-- powierzchnie próbne (sample_size w m2)
CREATE TABLE f_random_sample (
    forest_district_nr INTEGER NOT NULL,
    sample_nr INTEGER NOT NULL,
    arodes_int_num INTEGER,
    sample_size INTEGER,
    PRIMARY KEY (forest_district_nr, sample_nr));

-- drzewa na powierzchniach próbnych
CREATE TABLE f_sample_record (
    forest_district_nr INTEGER NOT NULL,
    sample_nr INTEGER NOT NULL,
    sample_record_nr INTEGER NOT NULL,
    species_cd VARCHAR(9),
    tree_age INTEGER,
    breast_height DOUBLE,
    height_br DOUBLE,
    tree_volume DOUBLE,
    PRIMARY KEY (forest_district_nr, sample_nr, sample_record_nr));

-- warstwy inwentaryzacji wg klas wieku (pow_warstwy w m2)
CREATE TABLE warstwa_strat_t (
    nr_obrebu INTEGER NOT NULL,
    klasa_wieku VARCHAR(5) NOT NULL,
    volume DOUBLE,
    pow_warstwy DOUBLE,
    PRIMARY KEY (nr_obrebu, klasa_wieku));

INSERT INTO f_arodes VALUES
    (101, 1, 3.2, 'DRZEW', 100),
    (102, 1, 2.5, 'DRZEW', 100),
    (103, 1, 4.1, 'DRZEW', 120),
    (104, 1, 1.8, 'DRZEW', 140),
    (105, 1, 2.2, 'DRZEW', 100),
    (106, 1, 1.5, 'KO', 100),
    (107, 1, 0.9, 'DRZEW', 100),
    (201, 2, 2.8, 'DRZEW', 100),
    (202, 2, 3.6, 'DRZEW', 120),
    (203, 2, 1.9, 'DRZEW', 100),
    (204, 2, 2.4, 'DRZEW', 140),
    (205, 2, 1.2, 'DRZEW', 100),
    (206, 2, 2.0, 'DRZEW', 100);

INSERT INTO f_storey_species VALUES
    (101, 1, 1, 'SO', 15, 8, 5.0, 6.0, 'PEŁ', 'NADM'),
    (101, 1, 2, 'BRZ', 15, 2, 5.0, 7.0, 'PEŁ', 'NADM'),
    (102, 1, 1, 'SO', 35, 10, 14.0, 14.0, 'PEŁ', 'NADM'),
    (103, 1, 1, 'ŚW', 55, 7, 22.0, 20.0, 'UM', 'UM DUŻE'),
    (103, 1, 2, 'JD', 55, 3, 20.0, 18.0, 'UM', 'UM DUŻE'),
    (104, 1, 1, 'DB', 75, 6, 28.0, 22.0, 'PEŁ', 'B DUŻE'),
    (104, 1, 2, 'BK', 75, 4, 26.0, 24.0, 'PEŁ', 'B DUŻE'),
    (105, 1, 1, 'SO', 85, 10, 30.0, 24.0, 'PEŁ', 'NADM'),
    (106, 1, 1, 'SO', 110, 7, 36.0, 27.0, 'PRZ', 'PRZ UM'),
    (106, 2, 2, 'BK', 20, 3, 6.0, 8.0, 'PRZ', 'PRZ UM'),
    (107, 1, 1, 'SO', 120, 10, 38.0, 28.0, 'LUŹ', 'PRZ LUŹ'),
    (201, 1, 1, 'SO', 25, 9, 10.0, 11.0, 'PEŁ', 'NADM'),
    (201, 1, 2, 'MD', 25, 1, 10.0, 12.0, 'PEŁ', 'NADM'),
    (202, 1, 1, 'ŚW', 45, 10, 18.0, 17.0, 'PEŁ', 'B DUŻE'),
    (203, 1, 1, 'BRZ', 60, 6, 24.0, 22.0, 'UM', 'UM PRZ'),
    (203, 1, 2, 'OL', 60, 4, 22.0, 21.0, 'UM', 'UM PRZ'),
    (204, 1, 1, 'DB', 95, 10, 36.0, 26.0, 'PEŁ', 'NADM'),
    (205, 1, 1, 'DG', 30, 5, 16.0, 15.0, 'PEŁ', 'DUŻE'),
    (205, 1, 2, 'MD', 30, 5, 14.0, 15.0, 'PEŁ', 'DUŻE'),
    (206, 1, 1, 'SO', 105, 10, 34.0, 26.0, 'UM', 'UM PRZ');

INSERT INTO f_random_sample VALUES
    (1, 1, 102, 40),
    (1, 2, 104, 100),
    (2, 1, 202, 40),
    (2, 2, 204, 100);

INSERT INTO f_sample_record VALUES
    (1, 1, 1, 'SO', 35, 14.5, 14.5, 0.120),
    (1, 1, 2, 'SO', 35, 12.0, 13.0, 0.074),
    (1, 1, 3, 'SO', 35, 15.5, 15.0, 0.141),
    (1, 1, 4, 'SO', 35, 13.0, 14.0, 0.093),
    (1, 1, 5, 'SO', 35, 11.0, 12.5, 0.059),
    (1, 1, 6, 'SO', 35, 16.0, 15.5, 0.156),
    (1, 1, 7, 'SO', 35, 14.0, 14.0, 0.108),
    (1, 1, 8, 'SO', 35, 10.0, 12.0, 0.047),
    (1, 1, 9, 'SO', 35, 13.5, 14.5, 0.104),
    (1, 1, 10, 'SO', 35, 15.0, 14.5, 0.128),
    (1, 2, 1, 'DB', 75, 29.0, 22.5, 0.74),
    (1, 2, 2, 'DB', 75, 25.5, 21.0, 0.54),
    (1, 2, 3, 'DB', 75, 31.0, 23.0, 0.87),
    (1, 2, 4, 'BK', 75, 27.0, 24.5, 0.70),
    (1, 2, 5, 'BK', 75, 24.0, 23.0, 0.52),
    (1, 2, 6, 'DB', 75, 27.5, 22.0, 0.65),
    (2, 1, 1, 'ŚW', 45, 17.5, 16.5, 0.20),
    (2, 1, 2, 'ŚW', 45, 19.0, 17.5, 0.25),
    (2, 1, 3, 'ŚW', 45, 15.0, 15.0, 0.13),
    (2, 1, 4, 'ŚW', 45, 18.0, 17.0, 0.22),
    (2, 1, 5, 'ŚW', 45, 16.5, 16.0, 0.17),
    (2, 1, 6, 'ŚW', 45, 20.0, 18.0, 0.28),
    (2, 1, 7, 'ŚW', 45, 17.0, 16.5, 0.19),
    (2, 2, 1, 'DB', 95, 37.0, 26.5, 1.42),
    (2, 2, 2, 'DB', 95, 34.0, 25.5, 1.16),
    (2, 2, 3, 'DB', 95, 39.5, 27.0, 1.65),
    (2, 2, 4, 'DB', 95, 35.5, 26.0, 1.29),
    (2, 2, 5, 'DB', 95, 32.0, 25.0, 1.00);

INSERT INTO warstwa_strat_t VALUES
    (1, 'Ib', 27, 30000),
    (1, 'IIb', 562, 25000),
    (1, 'IIIb', 1681, 41000),
    (1, 'IVb', 522, 18000),
    (1, 'Va', 814, 22000),
    (1, 'VI', 234, 9000),
    (1, 'KOKDO', 345, 15000),
    (2, 'IIa', 728, 40000),
    (2, 'IIIa', 1440, 36000),
    (2, 'IIIb', 570, 19000),
    (2, 'Vb', 804, 24000),
    (2, 'VI', 560, 20000);
