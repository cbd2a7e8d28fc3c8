create table scheme (scheme_code text primary key, scheme_name text not null, amc_code text not null, amc_name text not null,
    nav numeric(18,4) not null);
create table holding (user_id text, group_id text, folio_no text, scheme_code text references scheme, units numeric(18,4) not null,
    primary key (user_id, group_id, folio_no, scheme_code));
create table mf_order (transaction_no serial primary key, transaction_type text not null, user_id text, group_id text,
    scheme_code text, amc_code text, folio_no text, allocation_mode text, close_account text, redeem_option text,
    units numeric(18,4), amount numeric(18,2));
