-- Stand-in for the real back-office Oracle database, which can't be had: the tables and columns
-- that the client's SQL names, in SQLite. Dates are text 'yyyy-MM-dd HH:mm:ss'.
-- Run once on an empty database file, followed by the seed rows at the end.

create table t_role (
    id integer primary key autoincrement,
    name varchar2(100),
    description varchar2(500),
    permission varchar2(4000),
    status integer default 1,
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

create table t_organization (
    id integer primary key autoincrement,
    name varchar2(100),
    alias varchar2(100),
    type integer,
    address varchar2(500),
    contact varchar2(100),
    phone varchar2(50),
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

create table t_user (
    id integer primary key autoincrement,
    account varchar2(100) unique,
    name varchar2(100),
    password varchar2(100),
    organization_id integer,
    role_id integer,
    departmant varchar2(100),
    kind varchar2(50),
    status integer default 1,
    gender integer,
    birthday date,
    phone varchar2(50),
    email varchar2(100),
    qq varchar2(50),
    wechat varchar2(50),
    skype varchar2(50),
    msn varchar2(50),
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 客户账户（钱包）
create table t_account (
    id integer primary key autoincrement,
    account varchar2(100) unique,
    name varchar2(100),
    password varchar2(100),
    auth_id integer,
    phone varchar2(50),
    email varchar2(100),
    balance number(18,2) default 0,
    manager_name varchar2(100),
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

create table t_merchant (
    id integer primary key autoincrement,
    account_id integer,
    type integer,
    secret_key varchar2(200),
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 商户应用：id 是录入的应用编号
create table t_merchant_app (
    id varchar2(100) primary key,
    account_id integer,
    app_name varchar2(100),
    app_key varchar2(200),
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 充值申请：status 0 待审核，1 通过，2 驳回
create table t_recharge_apply (
    id integer primary key autoincrement,
    account_id integer,
    amount number(18,2),
    arrive_currency varchar2(10),
    collection_account varchar2(200),
    description varchar2(500),
    type integer,
    transfer_time date,
    image_id varchar2(32),
    status integer default 0,
    memo varchar2(500),
    verify_user varchar2(100),
    verify_date date,
    recharge_date date,
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 充值记录（收款单）
create table t_receipt (
    id integer primary key autoincrement,
    account_id integer,
    amount number(18,2),
    original_amount number(18,2),
    currency varchar2(10),
    invoice_num varchar2(100),
    doc_num varchar2(100),
    ref_num varchar2(100),
    description varchar2(500),
    pay_way integer,
    receipt_date date,
    collection_account varchar2(200),
    image_id varchar2(32),
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 在线支付
create table t_payment (
    id integer primary key autoincrement,
    account_id integer,
    amount number(18,2),
    tno varchar2(100),
    intro varchar2(500),
    type integer,
    status integer default 1,
    reqtime date,
    restime date,
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

create table t_cash_out (
    id integer primary key autoincrement,
    account_id integer,
    amount number(18,2),
    original_amount number(18,2),
    currency varchar2(10),
    accept_way integer,
    accept_no varchar2(100),
    accept_user varchar2(100),
    accept_bank varchar2(200),
    doc_num varchar2(100),
    description varchar2(500),
    manager_name varchar2(100),
    pay_account varchar2(100),
    pay_date date,
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

create table t_gateway_payment (
    id integer primary key autoincrement,
    app_id varchar2(100),
    pay_account varchar2(100),
    tno varchar2(100),
    order_no varchar2(100),
    order_url varchar2(500),
    info varchar2(1000),
    notify_url varchar2(500),
    url_return varchar2(500),
    sign varchar2(200),
    status integer default 1,
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 交易流水
create table t_transaction_history (
    id integer primary key autoincrement,
    account_id integer,
    other_account_id integer,
    amount number(18,2),
    before_amount number(18,2),
    after_amount number(18,2),
    transaction_type integer,
    reference_no varchar2(100),
    memo varchar2(500),
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 收款银行账号（/recharge/apply/findAllBankAccount）
create table t_bank_account (
    id integer primary key autoincrement,
    currency varchar2(10),
    bank varchar2(200),
    account_name varchar2(200),
    account varchar2(100),
    status integer default 1,
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

-- 充值凭证图片，id 为内容的大写 MD5（GET /file/{id}）
create table t_image (
    id varchar2(32) primary key,
    name varchar2(200),
    content_type varchar2(100),
    data blob,
    create_user varchar2(100), create_date date, modify_user varchar2(100), modify_date date
);

insert into t_role (name, description, permission, status, create_user, create_date, modify_user, modify_date)
values ('系统管理员', '拥有全部权限', 'AddCustomer,UpdateCustomer,DeleteCustomer,AddRecharge,AuditRecharge,DelRecharge,AddReceipt,ExportReceipt,AddCashOut,ExportCashOut,AddOrganization,UpdateOrganization,DeleteOrganization,AddMerchant,UpdateMerchant,DeleteMerchant,AddMerchantApp,UpdateMerchantApp,DeleteMerchantApp,AddRole,UpdateRole,DeleteRole,UpdatepPerRole,AddUser,UpdateUser,DeleteUser,UpdateOtherUserPassword',
        1, 'system', datetime('now', 'localtime'), 'system', datetime('now', 'localtime'));

insert into t_organization (name, alias, type, status, create_user, create_date, modify_user, modify_date)
values ('总部', '总部', 1, 1, 'system', datetime('now', 'localtime'), 'system', datetime('now', 'localtime'));

insert into t_bank_account (currency, bank, account_name, account, status, create_user, create_date, modify_user, modify_date)
values ('CNY', '中国工商银行', '示例支付有限公司', '6222000000000000001', 1, 'system', datetime('now', 'localtime'), 'system', datetime('now', 'localtime'));
