-- A small sample: one company, two rate lists, a purchase (O0), a sale (P0) and a cancelled sale.
INSERT INTO db_config VALUES (0, 'pkorisnik', '', 'tvrtka', 'TEST D.O.O. MJENJAČNICA');
INSERT INTO tecajna_lista VALUES (1, '2026-12-09', 'A');
INSERT INTO tecajna_lista VALUES (2, '2026-12-10', 'A');
INSERT INTO blagajnicke_transakcije (serijski_broj, datum_i_vrijeme_transakcije, tec_tl_datum_tecajne_liste, iznos_u_kunama, iznos_provizije, serijski_broj_tiskanog_obrasca, status_storna, fiblag, firac, fisrac, fstatus, fsstat, foib_cert, foib_oper)
VALUES ('O000000001', '2026-12-10 09:30:00', '2026-12-10', 750.00, 7.50, 'A-0001', 0, 1, 1, 0, 0, -1, '12345678903', '01234567890');
INSERT INTO blagajnicke_transakcije (serijski_broj, datum_i_vrijeme_transakcije, tec_tl_datum_tecajne_liste, iznos_u_kunama, iznos_provizije, serijski_broj_tiskanog_obrasca, status_storna, fiblag, firac, fisrac, fstatus, fsstat, foib_cert, foib_oper)
VALUES ('P000000002', '2026-12-10 10:05:00', '2026-12-10', 15200.00, 0.00, 'A-0002', 0, 1, 2, 0, 0, -1, '12345678903', '01234567890');
INSERT INTO blagajnicke_transakcije (serijski_broj, datum_i_vrijeme_transakcije, tec_tl_datum_tecajne_liste, iznos_u_kunama, iznos_provizije, serijski_broj_tiskanog_obrasca, status_storna, fiblag, firac, fisrac, fstatus, fsstat, foib_cert, foib_oper)
VALUES ('P000000003', '2026-12-09 16:40:00', '2026-12-09', 300.00, 0.00, 'A-0003', 1, 1, 3, 4, 0, 0, '12345678903', '01234567890');
