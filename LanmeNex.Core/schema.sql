-- 赤字发票上传服务的数据库结构：开票机器与其发票(金额为负者为赤字发票)
CREATE TABLE IF NOT EXISTS kpinfo (
    taxcode varchar(20) PRIMARY KEY,
    machine varchar(64) NOT NULL
);

CREATE TABLE IF NOT EXISTS xxfp (
    fphm    varchar(20) PRIMARY KEY,
    taxcode varchar(20) NOT NULL REFERENCES kpinfo (taxcode),
    je      numeric(18, 2) NOT NULL
);
