-- LANNETRA MariaDB schema (10.11): every table/column used by the SQL in LANNETRA.Service/src (Sports/Users/Operation/Active services).

CREATE DATABASE IF NOT EXISTS lannetra DEFAULT CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
USE lannetra;

-- ---------------------------------------------------------------------------
-- Users
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS main_users (
    user_id        INT           NOT NULL AUTO_INCREMENT,
    user_name      VARCHAR(100)  NULL,
    passwd         VARCHAR(255)  NULL,
    nickname       VARCHAR(100)  NULL,
    sex            INT           NULL,
    birthday       DATETIME      NULL,
    phone          VARCHAR(20)   NULL,
    email          VARCHAR(100)  NULL,
    country        VARCHAR(64)   NULL,
    province       VARCHAR(64)   NULL,
    city           VARCHAR(64)   NULL,
    cur_point      INT           NULL DEFAULT 0,
    name           VARCHAR(100)  NULL,
    identity_type  INT           NULL,
    identity_no    VARCHAR(50)   NULL,
    headimgurl     VARCHAR(500)  NULL,
    unit_name      INT           NULL,
    create_time    DATETIME      NULL DEFAULT CURRENT_TIMESTAMP,
    user_level     INT           NULL DEFAULT 0,
    PRIMARY KEY (user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS wechat_users (
    openid          VARCHAR(64)   NOT NULL,
    user_id         INT           NOT NULL DEFAULT 0,
    nickname        VARCHAR(100)  NULL,
    sex             INT           NOT NULL DEFAULT 0,
    city            VARCHAR(64)   NULL,
    country         VARCHAR(64)   NULL,
    province        VARCHAR(64)   NULL,
    subscribe_time  DATETIME      NULL,
    unionid         VARCHAR(64)   NULL,
    headimgurl      VARCHAR(500)  NULL,
    PRIMARY KEY (openid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Dictionary, news / material
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS dicts (
    dict_key    VARCHAR(64)   NOT NULL,
    dict_value  INT           NOT NULL,
    dict_desc   VARCHAR(200)  NULL,
    PRIMARY KEY (dict_key, dict_value)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS datum (
    datum_id          INT           NOT NULL AUTO_INCREMENT,
    datum_type        INT           NOT NULL,
    active_id         INT           NULL,
    create_time       DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
    title             VARCHAR(200)  NOT NULL,
    sub_title         VARCHAR(200)  NULL,
    datum_keyword     VARCHAR(200)  NULL,
    datum_info        TEXT          NULL,
    datum_amt         INT           NULL,
    datum_path        VARCHAR(500)  NULL,
    datum_path_zip    VARCHAR(500)  NULL,
    last_update_time  DATETIME      NULL,
    author            VARCHAR(100)  NULL,
    title_img_path    VARCHAR(500)  NULL,
    PRIMARY KEY (datum_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS datum_detail (
    datum_id            INT            NOT NULL,
    datum_sub_no        INT            NOT NULL,
    origin_path         VARCHAR(500)   NOT NULL,
    watermark_img_path  VARCHAR(500)   NULL,
    small_img_path      VARCHAR(500)   NULL,
    img_info            VARCHAR(1000)  NULL,
    PRIMARY KEY (datum_id, datum_sub_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Activities, enrolment, teams
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS activity (
    active_id            INT           NOT NULL AUTO_INCREMENT,
    active_name          VARCHAR(200)  NOT NULL,
    sub_name             VARCHAR(200)  NULL,
    active_type          INT           NOT NULL DEFAULT 0,
    enroll_type          INT           NOT NULL DEFAULT 0,
    create_time          DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
    active_begin_time    DATETIME      NOT NULL,
    active_end_time      DATETIME      NOT NULL,
    enroll_begin_time    DATETIME      NULL,
    enroll_end_time      DATETIME      NULL,
    group_enroll_amt     INT           NULL,
    personal_enroll_amt  INT           NULL,
    last_update_time     DATETIME      NULL,
    active_place         VARCHAR(50)   NULL,   -- holds a dicts.dict_value (dict_key='active_place'); read with GetString
    unit_id_list         VARCHAR(500)  NULL,
    up_active_id         INT           NULL,
    active_keyword       VARCHAR(200)  NULL,
    active_info          TEXT          NULL,
    img_path             VARCHAR(500)  NULL,
    del_flag             INT           NOT NULL DEFAULT 0,
    active_text_path     VARCHAR(500)  NULL,
    out_http             VARCHAR(500)  NULL,
    PRIMARY KEY (active_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS activity_enroll (
    active_id      INT       NOT NULL,
    user_id        INT       NOT NULL,
    team_id        INT       NULL,
    enroll_time    DATETIME  NULL,
    enroll_amt     INT       NOT NULL DEFAULT 0,
    enroll_status  INT       NOT NULL DEFAULT 0,
    PRIMARY KEY (active_id, user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS team (
    team_id           INT            NOT NULL AUTO_INCREMENT,
    active_id         INT            NOT NULL,
    team_name         VARCHAR(100)   NULL,
    create_man        VARCHAR(100)   NULL,
    phone             VARCHAR(20)    NULL,
    create_time       DATETIME       NULL,
    team_info         VARCHAR(1000)  NULL,
    user_id           INT            NULL,
    group_type        INT            NULL,
    competition_type  INT            NULL,
    PRIMARY KEY (team_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS team_users (
    team_id        INT           NOT NULL,
    user_id        INT           NOT NULL,
    user_name      VARCHAR(100)  NULL,
    sex            INT           NOT NULL DEFAULT 0,
    identity_type  INT           NULL,
    identity_no    VARCHAR(50)   NULL,
    phone          VARCHAR(20)   NULL,
    email          VARCHAR(100)  NULL,
    country        VARCHAR(64)   NULL,
    province       VARCHAR(64)   NULL,
    city           VARCHAR(64)   NULL,
    cloth_size     VARCHAR(20)   NULL,
    add_service    INT           NULL,
    img_path       VARCHAR(500)  NULL,
    KEY (team_id, user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Rally (car) team enrolment: one row per crew (driver 1, driver 2, emergency contact 3).
CREATE TABLE IF NOT EXISTS car_team (
    car_team_id      INT           NOT NULL AUTO_INCREMENT,
    active_id        INT           NOT NULL,
    user_id          INT           NOT NULL,
    user_name        VARCHAR(100)  NULL,
    team_name        VARCHAR(100)  NULL,
    telephone        VARCHAR(20)   NULL,
    mail             VARCHAR(100)  NULL,
    address          VARCHAR(255)  NULL,
    name1            VARCHAR(100)  NULL,
    blood_type1      INT           NULL,
    sex1             INT           NULL,
    date_birth1      DATETIME      NULL,
    place_birth1     VARCHAR(100)  NULL,
    healthy1         VARCHAR(100)  NULL,
    id_card_no1      VARCHAR(50)   NULL,
    occupation1      VARCHAR(100)  NULL,
    passport_no1     VARCHAR(50)   NULL,
    nationality1     VARCHAR(64)   NULL,
    driver_license1  VARCHAR(50)   NULL,
    racing_license1  VARCHAR(50)   NULL,
    mobile1          VARCHAR(20)   NULL,
    mail1            VARCHAR(100)  NULL,
    address1         VARCHAR(255)  NULL,
    image1           VARCHAR(500)  NULL,
    name2            VARCHAR(100)  NULL,
    blood_type2      INT           NULL,
    sex2             INT           NULL,
    date_birth2      DATETIME      NULL,
    place_birth2     VARCHAR(100)  NULL,
    healthy2         VARCHAR(100)  NULL,
    id_card_no2      VARCHAR(50)   NULL,
    occupation2      VARCHAR(100)  NULL,
    passport_no2     VARCHAR(50)   NULL,
    nationality2     VARCHAR(64)   NULL,
    driver_license2  VARCHAR(50)   NULL,
    racing_license2  VARCHAR(50)   NULL,
    mobile2          VARCHAR(20)   NULL,
    mail2            VARCHAR(100)  NULL,
    address2         VARCHAR(255)  NULL,
    image2           VARCHAR(500)  NULL,
    manufacturer     VARCHAR(100)  NULL,
    car_type         VARCHAR(100)  NULL,
    color            VARCHAR(50)   NULL,
    engine_no        VARCHAR(100)  NULL,
    insurance_no     VARCHAR(100)  NULL,
    drive_no         VARCHAR(100)  NULL,
    exhaust          VARCHAR(50)   NULL,
    `groups`         VARCHAR(50)   NULL,
    chassis_no       VARCHAR(100)  NULL,
    person_no        VARCHAR(50)   NULL,
    name3            VARCHAR(100)  NULL,
    relation         VARCHAR(50)   NULL,
    telephone3       VARCHAR(20)   NULL,
    mobile3          VARCHAR(20)   NULL,
    enroll_time      DATETIME      NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (car_team_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Feedback / cooperation requests (no id column is used by the code)
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS teamwork (
    uname  VARCHAR(100)   NULL,
    mail   VARCHAR(100)   NULL,
    phone  VARCHAR(20)    NULL,
    memo   VARCHAR(2000)  NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS opinion (
    user_id       INT            NULL,
    opinion_time  DATETIME       NULL,
    memo          VARCHAR(2000)  NULL,
    phone_mail    VARCHAR(100)   NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Sign-in, points, lottery and prizes
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS activity_record (
    user_id      INT       NOT NULL,
    record_type  INT       NULL DEFAULT 0,
    record_time  DATETIME  NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One city per planned day; joined on DATE_FORMAT(activity_record.record_time,'%Y-%m-%d') = rpt_date.
CREATE TABLE IF NOT EXISTS travel_planne (
    rpt_date   DATETIME      NOT NULL,
    city_name  VARCHAR(100)  NULL,
    PRIMARY KEY (rpt_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS point_record (
    user_id       INT           NOT NULL,
    record_time   DATETIME      NULL,
    change_point  INT           NULL,
    cur_point     INT           NULL,
    point_type    INT           NULL,
    memo          VARCHAR(500)  NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS lottery_record (
    user_id         INT       NOT NULL,
    operating_time  DATETIME  NULL,
    active_id       INT       NOT NULL,
    times           INT       NOT NULL DEFAULT 0,
    record_type     INT       NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_active_win (
    win_id      INT           NOT NULL AUTO_INCREMENT,
    user_id     INT           NULL,
    active_id   INT           NULL,
    prize_name  VARCHAR(100)  NULL,
    win_time    DATETIME      NULL,
    user_name   VARCHAR(100)  NULL,
    phone       VARCHAR(20)   NULL,
    address     VARCHAR(255)  NULL,
    remark      VARCHAR(500)  NULL,
    PRIMARY KEY (win_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS prize_info (
    prize_id    INT           NOT NULL,
    prize_name  VARCHAR(100)  NULL,
    PRIMARY KEY (prize_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS win_prize (
    active_id  INT           NULL,
    user_id    INT           NOT NULL,
    win_time   DATETIME      NULL,
    prize_id   INT           NOT NULL,
    name       VARCHAR(100)  NULL,
    phone      BIGINT        NULL,   -- OperationService.GetUserInfoStatus reads it with GetInt64
    address    VARCHAR(255)  NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_prize (
    user_id      INT           NOT NULL,
    name         VARCHAR(100)  NULL,
    identity_no  VARCHAR(50)   NULL,
    phone        VARCHAR(20)   NULL,
    prize_id     INT           NULL,
    win_time     DATETIME      NULL,
    active_id    INT           NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Family voting
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS family (
    family_id       INT            NOT NULL AUTO_INCREMENT,
    user_id         INT            NOT NULL,
    family_name     VARCHAR(100)   NULL,
    relatives_name  VARCHAR(100)   NULL,
    company         INT            NULL,
    active_imgurl   VARCHAR(500)   NULL,
    small_imgurl    VARCHAR(500)   NULL,
    create_time     DATETIME       NULL,
    remark          VARCHAR(2000)  NULL,
    cur_vote_cnt    INT            NOT NULL DEFAULT 0,
    PRIMARY KEY (family_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS children (
    family_id      INT           NOT NULL,
    children_name  VARCHAR(100)  NULL,
    children_sex   INT           NULL,
    children_age   INT           NULL,
    relationship   INT           NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS vote (
    user_id       INT       NOT NULL,
    family_id     INT       NOT NULL,
    vote_time     DATETIME  NULL,
    vote_cnt      INT       NULL,
    cur_vote_cnt  INT       NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Charity, orders, returns
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS foundation (
    fund_id     INT           NOT NULL AUTO_INCREMENT,
    fund_name   VARCHAR(200)  NOT NULL,
    fund_desc   TEXT          NOT NULL,
    fund_img    VARCHAR(500)  NOT NULL,
    begin_time  DATETIME      NOT NULL,
    end_time    DATETIME      NOT NULL,
    PRIMARY KEY (fund_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS donation (
    out_trade_no   VARCHAR(64)    NOT NULL,
    user_id        INT            NOT NULL,
    fund_id        INT            NOT NULL,
    u_name         VARCHAR(100)   NULL,
    money          DECIMAL(10,2)  NOT NULL DEFAULT 0.00,
    donation_time  DATETIME       NOT NULL,
    anonymity      INT            NULL DEFAULT 0,
    PRIMARY KEY (out_trade_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Column order matters: OperationService.GetOrdersList does "select *" and reads by ordinal.
CREATE TABLE IF NOT EXISTS orders (
    out_trade_no       VARCHAR(64)    NOT NULL,
    transaction_id     VARCHAR(64)    NULL,
    user_id            INT            NOT NULL,
    total_fee          DECIMAL(10,2)  NOT NULL DEFAULT 0.00,
    trade_create_time  DATETIME       NOT NULL,
    time_end           DATETIME       NULL,
    trade_pay_status   INT            NOT NULL DEFAULT 0,
    bill_last_time     DATETIME       NULL,
    order_type         INT            NOT NULL DEFAULT 0,
    product_name       VARCHAR(200)   NULL,
    u_name             VARCHAR(100)   NULL,
    product_address    VARCHAR(255)   NULL,
    product_tel        VARCHAR(20)    NULL,
    product_desc       VARCHAR(1000)  NULL,
    PRIMARY KEY (out_trade_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sales_return (
    out_trade_no  VARCHAR(64)    NOT NULL,
    user_id       INT            NULL,
    product_name  VARCHAR(200)   NULL,
    description   VARCHAR(2000)  NULL,
    img_path      VARCHAR(500)   NULL,
    u_name        VARCHAR(100)   NULL,
    phone         VARCHAR(20)    NULL,
    PRIMARY KEY (out_trade_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------
-- Product voting (ActiveService)
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS product (
    product_id      INT           NOT NULL AUTO_INCREMENT,
    active_id       INT           NULL,
    product_no      INT           NULL,
    product_name    VARCHAR(200)  NULL,
    cur_point       INT           NOT NULL DEFAULT 0,
    active_imgurl   VARCHAR(500)  NULL,
    small_imgurl    VARCHAR(500)  NULL,
    remark          TEXT          NULL,
    create_time     DATETIME      NULL,
    author_type     INT           NULL,
    group_com_type  INT           NULL,
    company         VARCHAR(200)  NULL,
    author_name     VARCHAR(200)  NULL,
    PRIMARY KEY (product_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS product_point_record (
    point_id      INT           NOT NULL AUTO_INCREMENT,
    active_id     INT           NULL,
    product_id    INT           NULL,
    record_time   DATETIME      NULL,
    change_point  INT           NULL,
    cur_point     INT           NULL,
    point_type    INT           NULL,
    memo          VARCHAR(500)  NULL,
    PRIMARY KEY (point_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_active_report (
    report_id         INT  NOT NULL AUTO_INCREMENT,
    user_id           INT  NULL,
    active_id         INT  NULL,
    user_photo_count  INT  NOT NULL DEFAULT 0,
    votetotal         INT  NOT NULL DEFAULT 0,
    user_count        INT  NOT NULL DEFAULT 0,
    PRIMARY KEY (report_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
