-- The exchange office's tables, with the columns and types that LanneLix reads and writes.
CREATE TABLE IF NOT EXISTS blagajnicke_transakcije (
    serijski_broj NVARCHAR(10) NOT NULL,
    datum_i_vrijeme_transakcije DATETIME NOT NULL,
    tec_tl_datum_tecajne_liste DATETIME NOT NULL,   -- a day: stored as 'YYYY-MM-DD', as the program compares it
    iznos_u_kunama DECIMAL(18,2),
    iznos_provizije DECIMAL(18,2),
    serijski_broj_tiskanog_obrasca NVARCHAR(20) DEFAULT '',
    status_storna BIT DEFAULT 0,
    fiblag INT DEFAULT 1,
    firac INT DEFAULT 0,
    fisrac INT DEFAULT 0,
    fstatus INT DEFAULT 0,
    fsstat INT DEFAULT -1,
    fmd NVARCHAR(32) DEFAULT '',
    fjed NVARCHAR(36) DEFAULT '',
    fuid NVARCHAR(36) DEFAULT '',
    fsmd NVARCHAR(32) DEFAULT '',
    fsjed NVARCHAR(36) DEFAULT '',
    fsuid NVARCHAR(36) DEFAULT '',
    fppr NVARCHAR(20) DEFAULT '',
    foib_cert NVARCHAR(11) DEFAULT '',
    foib_oper NVARCHAR(11) DEFAULT '',
    fnote NVARCHAR(50) DEFAULT ''
);
CREATE TABLE IF NOT EXISTS tecajna_lista (
    broj_tecajne_liste INT NOT NULL,
    datum_tecajne_liste DATETIME NOT NULL,
    status NCHAR(1) DEFAULT 'A'
);
CREATE TABLE IF NOT EXISTS db_config (
    conf_broj_blagajne INT DEFAULT 0,
    conf_grupa NVARCHAR(20) DEFAULT '',
    conf_podgrupa NVARCHAR(20) DEFAULT '',
    conf_varijabla NVARCHAR(40) DEFAULT '',
    conf_opis NVARCHAR(200) DEFAULT ''
);
