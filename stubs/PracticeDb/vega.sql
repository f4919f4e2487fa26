-- Stand-in for the database of the Vega practice software installed beside the desktop program: the
-- tables the desktop engine reads (LannoTix.Desktop/Sync/VegaEngine.cs), with a few practitioners,
-- patients, prescriptions, appointments, sessions and the invoice lines of the billed ones. Dates are
-- relative to today, so the data stays current. create.sh builds it as a SQLite file read through ODBC.
CREATE TABLE PS (RefPs TEXT PRIMARY KEY, RefPsId INTEGER, Nom TEXT, Prenom TEXT, NomCourt TEXT, Remplacant INTEGER);
CREATE TABLE BENEF (RefBenef TEXT PRIMARY KEY, Nom TEXT, Prenom TEXT, DateNaissance DATETIME, Sexe TEXT, Adresse TEXT,
    CodePostal TEXT, Ville TEXT, Mail TEXT, Telephone TEXT, Portable TEXT, DateModif DATETIME);
CREATE TABLE ORDO (NumOrdo TEXT PRIMARY KEY, RefBenef TEXT, RefPs TEXT, DatePrescription DATETIME, Cotation TEXT);
CREATE TABLE RDV (IdRdv TEXT PRIMARY KEY, RefPs TEXT, RefBenef TEXT, NumOrdo TEXT, Debut DATETIME, Fin DATETIME, Objet TEXT,
    JourneeEntiere INTEGER, Statut INTEGER);
CREATE TABLE SEANCE (NumSeance TEXT PRIMARY KEY, RefPs TEXT, RefBenef TEXT, NumOrdo TEXT, NumFse INTEGER, CodeActe TEXT,
    Coefficient REAL, WeekEnd INTEGER, Nuit INTEGER, Supplement INTEGER, Commentaire TEXT, DateSeance DATETIME, IdRdv TEXT);
CREATE TABLE FACTURE (RefPs TEXT, NumSeance TEXT, CodeActe TEXT, Coefficient INTEGER, Prix INTEGER, PrixBase INTEGER);

INSERT INTO PS VALUES ('PS01', 1, 'MARTIN', 'Claire', 'CM', 0), ('PS02', 2, 'DURAND', 'Paul', 'PD', 1);

INSERT INTO BENEF VALUES
    ('B001', 'DUPONT', 'Jean', '1970-03-12', 'M', '3 rue des Lilas', '69003', 'Lyon', NULL, '0102030405', '0612345678', datetime('now', 'localtime', '-30 days')),
    ('B002', 'LEROY', 'Sophie', '1985-11-02', 'F', NULL, '69006', 'Lyon', 'sophie.leroy@example.org', NULL, '0698765432', datetime('now', 'localtime', '-5 days')),
    ('B003', 'BERNARD', 'Luc', '1958-06-25', 'M', NULL, NULL, NULL, NULL, '0478000000', NULL, datetime('now', 'localtime', '-2 days')),
    ('B004', 'PETIT', 'Emma', '2001-01-15', 'F', NULL, NULL, NULL, NULL, NULL, '0611111111', datetime('now', 'localtime', '-40 days'));

INSERT INTO ORDO VALUES
    ('O1', 'B001', 'PS01', date('now', 'localtime', '-20 days'), 'AMK 7.5'),
    ('O2', 'B002', 'PS01', date('now', 'localtime', '-10 days'), 'AMK 8'),
    ('O4', 'B004', 'PS02', date('now', 'localtime', '-30 days'), 'AMK 7.5');

-- Appointments of 30 minutes, at a day and an hour from today. Statut 1 is a cancelled appointment.
INSERT INTO RDV (IdRdv, RefPs, RefBenef, NumOrdo, Debut, Objet, JourneeEntiere, Statut)
SELECT column1, column2, column3, column4, datetime('now', 'localtime', 'start of day', column5, column6), column7, 0, column8 FROM (VALUES
    ('R10', 'PS01', 'B001', 'O1', '-10 days', '+9 hours', 'Rééducation', 0),
    ('R11', 'PS01', 'B001', 'O1', '-7 days', '+9 hours', 'Rééducation', 0),
    ('R12', 'PS01', 'B001', 'O1', '-3 days', '+17 hours', 'Domicile', 0),
    ('R13', 'PS01', 'B001', 'O1', '+2 days', '+10 hours', 'Rééducation', 0),
    ('R20', 'PS01', 'B002', 'O2', '-5 days', '+11 hours', 'Rééducation', 0),
    ('R21', 'PS01', 'B002', 'O2', '-1 days', '+11 hours', 'Rééducation', 0),
    ('R22', 'PS01', 'B002', 'O2', '+1 days', '+11 hours', 'Rééducation', 1),
    ('R30', 'PS02', 'B003', NULL, '-2 days', '+14 hours', 'Bilan', 0),
    ('R40', 'PS02', 'B004', 'O4', '-20 days', '+8 hours', 'Rééducation', 0));
UPDATE RDV SET Fin = datetime(Debut, '+30 minutes');

-- Sessions on their appointment's day. One without NumFse is not billed yet, and one without CodeActe takes its
-- prescription's Cotation.
INSERT INTO SEANCE
SELECT column1, column2, column3, column4, column5, column6, column7, column8, column9, column10, column11,
    datetime('now', 'localtime', 'start of day', column12, column13), column14 FROM (VALUES
    ('S01', 'PS02', 'B004', 'O4', 1001, 'AMK', 7.5, 0, 0, 0, 'Dep=IFD', '-20 days', '+8 hours', 'R40'),
    ('S02', 'PS02', 'B004', 'O4', 1002, 'AMK', 7.5, 1, 1, 0, NULL, '-16 days', '+21 hours', NULL),
    ('S10', 'PS01', 'B001', 'O1', NULL, 'AMK', 7.5, 0, 0, 0, NULL, '-10 days', '+9 hours', 'R10'),
    ('S11', 'PS01', 'B001', 'O1', NULL, NULL, NULL, 0, 0, 0, NULL, '-7 days', '+9 hours', 'R11'),
    ('S12', 'PS01', 'B001', 'O1', NULL, 'AMK', 7.5, 0, 0, 0, 'Dep=IFD', '-3 days', '+17 hours', 'R12'),
    ('S20', 'PS01', 'B002', 'O2', NULL, 'AMK', 8, 1, 0, 300, NULL, '-5 days', '+11 hours', 'R20'));

-- Prices in hundredths: PrixBase is the unit price of the code, Prix the line's amount.
INSERT INTO FACTURE VALUES
    ('PS02', 'S01', 'AMK', 75, 1635, 218), ('PS02', 'S01', 'IFD', 1, 250, 250),
    ('PS02', 'S02', 'AMK', 75, 1635, 218), ('PS02', 'S02', 'MD', 1, 2000, 2000), ('PS02', 'S02', 'MN', 1, 2500, 2500);
