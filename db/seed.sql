insert into scheme values ('S1', 'Equity Growth Fund', 'A1', 'First AMC', 25.5), ('S2', 'Liquid Fund', 'A2', 'Second AMC', 1000);
insert into holding values ('C1', 'G1', 'F1', 'S1', 100), ('C1', 'G1', 'F2', 'S1', 40), ('C1', 'G1', 'F1', 'S2', 5),
    ('C2', 'G2', 'F3', 'S1', 60);
insert into mf_order (transaction_type, user_id, group_id, scheme_code, amc_code, folio_no, allocation_mode, close_account,
    redeem_option, units, amount) values ('R', 'C1', 'G1', 'S1', 'A1', 'F2', 'F', 'N', '2', 10, 0);
