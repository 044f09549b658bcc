-- The library's database: the tables that ReadXls and CreateStt write and read, and the stored
-- procedures they call, in MariaDB's dialect (MariaDB holds it behind the SQL Server stand-in).
-- Text is kept in latin1 columns, one byte for one TCVN3 character.

CREATE TABLE DmStt (Ma_DvCs VARCHAR(10) PRIMARY KEY, So_Tt BIGINT NOT NULL);

CREATE TABLE DmDt (
  DTID INT AUTO_INCREMENT PRIMARY KEY, Ma_Dt VARCHAR(16), Ten_Dt VARCHAR(64), Doi_Tac VARCHAR(64),
  Dia_Chi VARCHAR(64), Phone VARCHAR(32), Tk_Nh VARCHAR(32), Ms_Thue VARCHAR(32), Dc_Nh VARCHAR(64),
  Ma_Nh_Dt VARCHAR(16), Stt_Nh_Dt VARCHAR(2), Han_Tt DOUBLE, Ma_Loai1 VARCHAR(16), Ma_Loai2 VARCHAR(16),
  Ma_Loai3 VARCHAR(16), Dinh_Chi VARCHAR(1));

CREATE TABLE DmVt (
  VTID INT AUTO_INCREMENT PRIMARY KEY, Ma_Vt VARCHAR(16), Ten_Vt VARCHAR(64), Dvt VARCHAR(8),
  Loai_Vt VARCHAR(64), He_So0 DOUBLE, Dvt0 VARCHAR(8), Gia_Ban0 DOUBLE, Gia_Mua0 DOUBLE, He_So1 DOUBLE,
  Dvt1 VARCHAR(8), Gia_Ban1 DOUBLE, Gia_Mua1 DOUBLE, He_So2 DOUBLE, Dvt2 VARCHAR(8), Gia_Ban2 DOUBLE,
  Gia_Mua2 DOUBLE, Ma_Nh_Vt VARCHAR(16), Stt_Nh_Vt VARCHAR(2), Gia_Mua DOUBLE, Gia_Ban DOUBLE,
  Sl_Ton_Min DOUBLE, Sl_Ton_Max DOUBLE, Tk_Vt VARCHAR(10), Tk_Gv VARCHAR(10), Tk_Dt VARCHAR(10),
  Tk_Ck VARCHAR(10), Tk_HBTL VARCHAR(10), Ma_Sp VARCHAR(16), Ma_Nh_Dm VARCHAR(16), Dinh_Chi VARCHAR(16),
  Ma_Loai1 VARCHAR(16), Ma_Loai2 VARCHAR(16), Ma_Loai3 VARCHAR(16));

-- Account flags: "C" where entries on the account keep their partner, expense or product code.
CREATE TABLE DmTk (Tk VARCHAR(10) PRIMARY KEY, Tk_Dt VARCHAR(1), Tk_Km VARCHAR(1), Tk_Gt VARCHAR(1));

CREATE TABLE Cdk (
  CdkID INT AUTO_INCREMENT PRIMARY KEY, Ma_DvCs VARCHAR(2), Tk VARCHAR(10), Ma_Dt VARCHAR(16),
  Ma_Tte VARCHAR(3), Du_No DOUBLE, Du_Co DOUBLE, Du_No_Nt DOUBLE, Du_Co_Nt DOUBLE, Du_No0 DOUBLE,
  Du_Co0 DOUBLE, Du_No_Nt0 DOUBLE, Du_Co_Nt0 DOUBLE);

CREATE TABLE CdNTXT (
  Stt0 VARCHAR(20) PRIMARY KEY, Ma_DvCs VARCHAR(2), Ma_Tte VARCHAR(3), Ma_Kho VARCHAR(16),
  Ma_Vt VARCHAR(16), Dvt VARCHAR(8), He_So9 DOUBLE, So_Luong9 DOUBLE, So_Luong DOUBLE, Tien DOUBLE,
  Tien_Nt DOUBLE, Ngay_Ct DATETIME);

CREATE TABLE Ctk (
  Stt VARCHAR(20) PRIMARY KEY, Ma_DvCs VARCHAR(2), Ma_Ct VARCHAR(2), Kieu_Ct VARCHAR(1), Nh_Ct VARCHAR(1),
  So_Ct VARCHAR(10), Ngay_Ct DATETIME, Ma_Dt VARCHAR(16), Ong_Ba VARCHAR(64), Dia_Chi VARCHAR(128),
  Dien_Giai0 VARCHAR(128), Desc_EN0 VARCHAR(128), Ct_Di_Kem VARCHAR(64), Ma_Tte VARCHAR(64), Ty_Gia DOUBLE,
  Ma_Hd VARCHAR(16), Ma_Bp VARCHAR(16), TTien_VAT0 DOUBLE, TTien_VAT1 DOUBLE, TTien_Nt DOUBLE, TTien DOUBLE,
  Confirmed TINYINT, UserName VARCHAR(64), Ma_Loai1 VARCHAR(16), Ma_Loai2 VARCHAR(16), Ma_Loai3 VARCHAR(16),
  IL_TTien DOUBLE, UN_TTien DOUBLE);

CREATE TABLE Ctk0 (
  Stt0 VARCHAR(20) PRIMARY KEY, Stt VARCHAR(20), Stt_Nv INT, No_Co VARCHAR(1), Tk VARCHAR(10),
  Dien_Giai VARCHAR(128), Desc_EN VARCHAR(128), Tien_Nt DOUBLE, Tien DOUBLE, Ma_Dt VARCHAR(16),
  Ma_Sp VARCHAR(16), Ma_Km VARCHAR(16), KEY (Stt));

CREATE TABLE Ctv (
  Stt VARCHAR(20) PRIMARY KEY, Ma_DvCs VARCHAR(2), Ma_Ct VARCHAR(2), Nh_Ct VARCHAR(1), Kieu_Ct VARCHAR(1),
  Ngay_Ct DATETIME, So_Ct VARCHAR(10), Ma_HD VARCHAR(16), Ma_Dt VARCHAR(16), Ong_Ba VARCHAR(64),
  Dia_Chi VARCHAR(128), Dien_Giai0 VARCHAR(128), Ma_Bp VARCHAR(16), Ma_Nx VARCHAR(16), Ma_Km VARCHAR(16),
  Ma_KhoN VARCHAR(16), TTien_Nt DOUBLE, TTien_Nt0 DOUBLE, TTien_Nt3 DOUBLE, TTien_Nt2 DOUBLE,
  TTien_Nt4 DOUBLE, TTien DOUBLE, TTien0 DOUBLE, TTien3 DOUBLE, TTien2 DOUBLE, TTien4 DOUBLE,
  Gia_Thue VARCHAR(1), Thue_GTGT DOUBLE, Ma_Tte VARCHAR(3), Ty_Gia DOUBLE, Posted TINYINT,
  UserName VARCHAR(8), Tk VARCHAR(8), Tk2 VARCHAR(8), Tk3 VARCHAR(8), Tk_Du3 VARCHAR(8),
  Ngay_Ct0 DATETIME, So_Ct0 VARCHAR(10), So_Seri0 VARCHAR(10), Confirmed TINYINT,
  TTien_VAT0 DOUBLE, TTien_VAT1 DOUBLE);

CREATE TABLE Ctv0 (
  Stt0 VARCHAR(20) PRIMARY KEY, Stt VARCHAR(20), Ma_Kho VARCHAR(10), Ma_Vt VARCHAR(16), Dvt VARCHAR(8),
  He_So9 DOUBLE, So_Luong9 DOUBLE, Gia_Nt9 DOUBLE, Gia9 DOUBLE, Tien_Nt9 DOUBLE, Tien9 DOUBLE,
  So_Luong DOUBLE, Gia_Nt DOUBLE, Gia DOUBLE, Tien_Nt DOUBLE, Tien DOUBLE, Gia_Nt2 DOUBLE, Gia2 DOUBLE,
  Tien_Nt2 DOUBLE, Tien2 DOUBLE, Tien_Nt3 DOUBLE, Tien3 DOUBLE, Chiet_Khau DOUBLE, Tien_Nt4 DOUBLE,
  Tien4 DOUBLE, Gia_Tb_TT CHAR(1), Ma_Sp VARCHAR(16), Tk VARCHAR(10), Tk_Du VARCHAR(10),
  Tk_Du2 VARCHAR(10), KEY (Stt));

CREATE TABLE CtVAT (
  VATID BIGINT AUTO_INCREMENT PRIMARY KEY, Ma_DvCs VARCHAR(2), Stt VARCHAR(20), Ngay_Ct0 DATETIME,
  So_Ct0 VARCHAR(10), So_Seri0 VARCHAR(10), Mau_Ct0 VARCHAR(10), Dien_Giai VARCHAR(128),
  Ghi_Chu VARCHAR(10), Ma_DtGTGT VARCHAR(16), Ten_DtGTGT VARCHAR(64), VAT_Ck VARCHAR(1),
  Thue_GTGT DOUBLE, Tk VARCHAR(10), Tk_Du VARCHAR(10), No_Co VARCHAR(1), So_Luong DOUBLE, Gia DOUBLE,
  Tien DOUBLE, Tien3 DOUBLE, Hoa_Don VARCHAR(1), Thue_XNK VARCHAR(1), TSCD_CK VARCHAR(1),
  Dieu_Chinh VARCHAR(1), Hang_NLTS VARCHAR(1), Loai_Vat VARCHAR(1), UserName VARCHAR(8),
  Ngay_Ct DATETIME);

-- The ledger: one row for each side of each posting, Tk_Du holding the other side's account.
CREATE TABLE SoCai (
  ID BIGINT AUTO_INCREMENT PRIMARY KEY, Stt VARCHAR(20), Ma_DvCs VARCHAR(2), Ma_Ct VARCHAR(2),
  Ngay_Ct DATETIME, So_Ct VARCHAR(10), Tk VARCHAR(10), Tk_Du VARCHAR(10), Ps_No DOUBLE, Ps_Co DOUBLE,
  Ma_Dt VARCHAR(16), Dien_Giai VARCHAR(128), KEY (Stt));

DELIMITER //

-- Raises the unit's counter by one and returns the unit code followed by the zero-padded counter.
CREATE PROCEDURE Cong_So_Tt(IN p_Ma_DvCs CHAR(10), OUT p_Stt VARCHAR(20))
BEGIN
  INSERT INTO DmStt (Ma_DvCs, So_Tt) VALUES (TRIM(p_Ma_DvCs), LAST_INSERT_ID(1))
    ON DUPLICATE KEY UPDATE So_Tt = LAST_INSERT_ID(So_Tt + 1);
  SET p_Stt = CONCAT(TRIM(p_Ma_DvCs), LPAD(LAST_INSERT_ID(), 20 - CHAR_LENGTH(TRIM(p_Ma_DvCs)), '0'));
END //

CREATE PROCEDURE DmDt_Save(IN p_Moi_Sua CHAR(1), OUT p_DTID SMALLINT, IN p_Ma_Dt VARCHAR(16),
  IN p_Ten_Dt VARCHAR(64), IN p_Doi_Tac VARCHAR(64), IN p_Dia_Chi VARCHAR(64), IN p_Phone VARCHAR(32),
  IN p_Tk_Nh VARCHAR(32), IN p_Ms_Thue VARCHAR(32), IN p_Dc_Nh VARCHAR(64), IN p_Ma_Nh_Dt VARCHAR(16),
  IN p_Stt_Nh_Dt VARCHAR(2), IN p_Han_Tt DOUBLE, IN p_Ma_Loai1 VARCHAR(16), IN p_Ma_Loai2 VARCHAR(16),
  IN p_Ma_Loai3 VARCHAR(16), IN p_Dinh_Chi VARCHAR(1), OUT p_Result SMALLINT)
BEGIN
  IF p_Moi_Sua = 'M' THEN
    INSERT INTO DmDt (Ma_Dt, Ten_Dt, Doi_Tac, Dia_Chi, Phone, Tk_Nh, Ms_Thue, Dc_Nh, Ma_Nh_Dt, Stt_Nh_Dt,
      Han_Tt, Ma_Loai1, Ma_Loai2, Ma_Loai3, Dinh_Chi)
    VALUES (p_Ma_Dt, p_Ten_Dt, p_Doi_Tac, p_Dia_Chi, p_Phone, p_Tk_Nh, p_Ms_Thue, p_Dc_Nh, p_Ma_Nh_Dt,
      p_Stt_Nh_Dt, p_Han_Tt, p_Ma_Loai1, p_Ma_Loai2, p_Ma_Loai3, p_Dinh_Chi);
    SET p_DTID = LAST_INSERT_ID(), p_Result = 1;
  END IF;
END //

CREATE PROCEDURE DmVt_Save(IN p_Moi_Sua CHAR(1), OUT p_VTID SMALLINT, IN p_Ma_Vt VARCHAR(16),
  IN p_Ten_Vt VARCHAR(64), IN p_Dvt VARCHAR(8), IN p_Loai_Vt VARCHAR(64), IN p_He_So0 DOUBLE,
  IN p_Dvt0 VARCHAR(8), IN p_Gia_Ban0 DOUBLE, IN p_Gia_Mua0 DOUBLE, IN p_He_So1 DOUBLE, IN p_Dvt1 VARCHAR(8),
  IN p_Gia_Ban1 DOUBLE, IN p_Gia_Mua1 DOUBLE, IN p_He_So2 DOUBLE, IN p_Dvt2 VARCHAR(8), IN p_Gia_Ban2 DOUBLE,
  IN p_Gia_Mua2 DOUBLE, IN p_Ma_Nh_Vt VARCHAR(16), IN p_Stt_Nh_Vt VARCHAR(2), IN p_Gia_Mua DOUBLE,
  IN p_Gia_Ban DOUBLE, IN p_Sl_Ton_Min DOUBLE, IN p_Sl_Ton_Max DOUBLE, IN p_Tk_Vt VARCHAR(10),
  IN p_Tk_Gv VARCHAR(10), IN p_Tk_Dt VARCHAR(10), IN p_Tk_Ck VARCHAR(10), IN p_Tk_HBTL VARCHAR(10),
  IN p_Ma_Sp VARCHAR(16), IN p_Ma_Nh_Dm VARCHAR(16), IN p_Dinh_Chi VARCHAR(16), IN p_Ma_Loai1 VARCHAR(16),
  IN p_Ma_Loai2 VARCHAR(16), IN p_Ma_Loai3 VARCHAR(16), OUT p_Result SMALLINT)
BEGIN
  IF p_Moi_Sua = 'M' THEN
    INSERT INTO DmVt (Ma_Vt, Ten_Vt, Dvt, Loai_Vt, He_So0, Dvt0, Gia_Ban0, Gia_Mua0, He_So1, Dvt1, Gia_Ban1,
      Gia_Mua1, He_So2, Dvt2, Gia_Ban2, Gia_Mua2, Ma_Nh_Vt, Stt_Nh_Vt, Gia_Mua, Gia_Ban, Sl_Ton_Min,
      Sl_Ton_Max, Tk_Vt, Tk_Gv, Tk_Dt, Tk_Ck, Tk_HBTL, Ma_Sp, Ma_Nh_Dm, Dinh_Chi, Ma_Loai1, Ma_Loai2, Ma_Loai3)
    VALUES (p_Ma_Vt, p_Ten_Vt, p_Dvt, p_Loai_Vt, p_He_So0, p_Dvt0, p_Gia_Ban0, p_Gia_Mua0, p_He_So1, p_Dvt1,
      p_Gia_Ban1, p_Gia_Mua1, p_He_So2, p_Dvt2, p_Gia_Ban2, p_Gia_Mua2, p_Ma_Nh_Vt, p_Stt_Nh_Vt, p_Gia_Mua,
      p_Gia_Ban, p_Sl_Ton_Min, p_Sl_Ton_Max, p_Tk_Vt, p_Tk_Gv, p_Tk_Dt, p_Tk_Ck, p_Tk_HBTL, p_Ma_Sp,
      p_Ma_Nh_Dm, p_Dinh_Chi, p_Ma_Loai1, p_Ma_Loai2, p_Ma_Loai3);
    SET p_VTID = LAST_INSERT_ID(), p_Result = 1;
  END IF;
END //

CREATE PROCEDURE Cdk_Save(IN p_Moi_Sua CHAR(1), OUT p_CdkID SMALLINT, IN p_Ma_DvCs VARCHAR(2),
  IN p_Tk VARCHAR(10), IN p_Ma_Dt VARCHAR(16), IN p_Ma_Tte VARCHAR(3), IN p_Du_No DOUBLE, IN p_Du_Co DOUBLE,
  IN p_Du_No_Nt DOUBLE, IN p_Du_Co_Nt DOUBLE, IN p_Du_No0 DOUBLE, IN p_Du_Co0 DOUBLE, IN p_Du_No_Nt0 DOUBLE,
  IN p_Du_Co_Nt0 DOUBLE, OUT p_Result SMALLINT)
BEGIN
  IF p_Moi_Sua = 'M' THEN
    INSERT INTO Cdk (Ma_DvCs, Tk, Ma_Dt, Ma_Tte, Du_No, Du_Co, Du_No_Nt, Du_Co_Nt, Du_No0, Du_Co0,
      Du_No_Nt0, Du_Co_Nt0)
    VALUES (p_Ma_DvCs, p_Tk, p_Ma_Dt, p_Ma_Tte, p_Du_No, p_Du_Co, p_Du_No_Nt, p_Du_Co_Nt, p_Du_No0, p_Du_Co0,
      p_Du_No_Nt0, p_Du_Co_Nt0);
    SET p_CdkID = LAST_INSERT_ID(), p_Result = 1;
  END IF;
END //

CREATE PROCEDURE CdNTXT_Save(IN p_Moi_Sua CHAR(1), IN p_Stt0 VARCHAR(20), IN p_Ma_DvCs VARCHAR(2),
  IN p_Ma_Tte VARCHAR(3), IN p_Ma_Kho VARCHAR(16), IN p_Ma_Vt VARCHAR(16), IN p_Dvt VARCHAR(8),
  IN p_He_So9 DOUBLE, IN p_So_Luong9 DOUBLE, IN p_So_Luong DOUBLE, IN p_Tien DOUBLE, IN p_Tien_Nt DOUBLE,
  IN p_Ngay_Ct DATETIME, OUT p_Result SMALLINT)
BEGIN
  IF p_Moi_Sua = 'M' THEN
    INSERT INTO CdNTXT (Stt0, Ma_DvCs, Ma_Tte, Ma_Kho, Ma_Vt, Dvt, He_So9, So_Luong9, So_Luong, Tien, Tien_Nt,
      Ngay_Ct)
    VALUES (p_Stt0, p_Ma_DvCs, p_Ma_Tte, p_Ma_Kho, p_Ma_Vt, p_Dvt, p_He_So9, p_So_Luong9, p_So_Luong, p_Tien,
      p_Tien_Nt, p_Ngay_Ct);
    SET p_Result = 1;
  END IF;
END //

CREATE PROCEDURE Ctk_Save(IN p_Moi_Sua CHAR(1), IN p_Stt VARCHAR(20), IN p_Ma_DvCs VARCHAR(2),
  IN p_Ma_Ct VARCHAR(2), IN p_Kieu_Ct VARCHAR(1), IN p_Nh_Ct VARCHAR(1), IN p_So_Ct VARCHAR(10),
  IN p_Ngay_Ct DATETIME, IN p_Ma_Dt VARCHAR(16), IN p_Ong_Ba VARCHAR(64), IN p_Dia_Chi VARCHAR(128),
  IN p_Dien_Giai0 VARCHAR(128), IN p_Desc_EN0 VARCHAR(128), IN p_Ct_Di_Kem VARCHAR(64),
  IN p_Ma_Tte VARCHAR(64), IN p_Ty_Gia DOUBLE, IN p_Ma_Hd VARCHAR(16), IN p_Ma_Bp VARCHAR(16),
  IN p_TTien_VAT0 DOUBLE, IN p_TTien_VAT1 DOUBLE, IN p_TTien_Nt DOUBLE, IN p_TTien DOUBLE,
  IN p_Confirmed TINYINT, IN p_UserName VARCHAR(64), IN p_Ma_Loai1 VARCHAR(16), IN p_Ma_Loai2 VARCHAR(16),
  IN p_Ma_Loai3 VARCHAR(16), IN p_IL_TTien DOUBLE, IN p_UN_TTien DOUBLE, OUT p_Result SMALLINT)
BEGIN
  IF p_Moi_Sua = 'M' THEN
    INSERT INTO Ctk (Stt, Ma_DvCs, Ma_Ct, Kieu_Ct, Nh_Ct, So_Ct, Ngay_Ct, Ma_Dt, Ong_Ba, Dia_Chi, Dien_Giai0,
      Desc_EN0, Ct_Di_Kem, Ma_Tte, Ty_Gia, Ma_Hd, Ma_Bp, TTien_VAT0, TTien_VAT1, TTien_Nt, TTien, Confirmed,
      UserName, Ma_Loai1, Ma_Loai2, Ma_Loai3, IL_TTien, UN_TTien)
    VALUES (p_Stt, p_Ma_DvCs, p_Ma_Ct, p_Kieu_Ct, p_Nh_Ct, p_So_Ct, p_Ngay_Ct, p_Ma_Dt, p_Ong_Ba, p_Dia_Chi,
      p_Dien_Giai0, p_Desc_EN0, p_Ct_Di_Kem, p_Ma_Tte, p_Ty_Gia, p_Ma_Hd, p_Ma_Bp, p_TTien_VAT0, p_TTien_VAT1,
      p_TTien_Nt, p_TTien, p_Confirmed, p_UserName, p_Ma_Loai1, p_Ma_Loai2, p_Ma_Loai3, p_IL_TTien, p_UN_TTien);
    SET p_Result = 1;
  END IF;
END //

CREATE PROCEDURE Ctk0_Save(IN p_Moi_Sua CHAR(1), IN p_Stt VARCHAR(20), IN p_Stt0 VARCHAR(20),
  IN p_Dien_Giai VARCHAR(128), IN p_Desc_EN VARCHAR(128), IN p_No_Co VARCHAR(1), IN p_Tk VARCHAR(10),
  IN p_Tien_Nt DOUBLE, IN p_Tien DOUBLE, IN p_Ma_Dt VARCHAR(16), IN p_Ma_Sp VARCHAR(16),
  IN p_Ma_Km VARCHAR(16), IN p_Stt_Nv INT, OUT p_Result SMALLINT)
BEGIN
  IF p_Moi_Sua = 'M' THEN
    INSERT INTO Ctk0 (Stt0, Stt, Stt_Nv, No_Co, Tk, Dien_Giai, Desc_EN, Tien_Nt, Tien, Ma_Dt, Ma_Sp, Ma_Km)
    VALUES (p_Stt0, p_Stt, p_Stt_Nv, p_No_Co, p_Tk, p_Dien_Giai, p_Desc_EN, p_Tien_Nt, p_Tien, p_Ma_Dt,
      p_Ma_Sp, p_Ma_Km);
    SET p_Result = 1;
  END IF;
END //

CREATE PROCEDURE CtVAT_Save(IN p_VATID BIGINT, IN p_Ma_DvCs VARCHAR(2), IN p_Stt VARCHAR(20),
  IN p_Ngay_Ct0 DATETIME, IN p_So_Ct0 VARCHAR(10), IN p_So_Seri0 VARCHAR(10), IN p_Mau_Ct0 VARCHAR(10),
  IN p_Dien_Giai VARCHAR(128), IN p_Ghi_Chu VARCHAR(10), IN p_Ma_DtGTGT VARCHAR(16),
  IN p_Ten_DtGTGT VARCHAR(64), IN p_VAT_Ck VARCHAR(1), IN p_Thue_GTGT DOUBLE, IN p_Tk VARCHAR(10),
  IN p_Tk_Du VARCHAR(10), IN p_No_Co VARCHAR(1), IN p_So_Luong DOUBLE, IN p_Gia DOUBLE, IN p_Tien DOUBLE,
  IN p_Tien3 DOUBLE, IN p_Hoa_Don VARCHAR(1), IN p_Thue_XNK VARCHAR(1), IN p_TSCD_CK VARCHAR(1),
  IN p_Dieu_Chinh VARCHAR(1), IN p_Hang_NLTS VARCHAR(1), IN p_Loai_Vat VARCHAR(1), IN p_UserName VARCHAR(8),
  IN p_Ngay_Ct DATETIME, OUT p_Result SMALLINT)
BEGIN
  IF p_VATID = 0 THEN
    INSERT INTO CtVAT (Ma_DvCs, Stt, Ngay_Ct0, So_Ct0, So_Seri0, Mau_Ct0, Dien_Giai, Ghi_Chu, Ma_DtGTGT,
      Ten_DtGTGT, VAT_Ck, Thue_GTGT, Tk, Tk_Du, No_Co, So_Luong, Gia, Tien, Tien3, Hoa_Don, Thue_XNK, TSCD_CK,
      Dieu_Chinh, Hang_NLTS, Loai_Vat, UserName, Ngay_Ct)
    VALUES (p_Ma_DvCs, p_Stt, p_Ngay_Ct0, p_So_Ct0, p_So_Seri0, p_Mau_Ct0, p_Dien_Giai, p_Ghi_Chu, p_Ma_DtGTGT,
      p_Ten_DtGTGT, p_VAT_Ck, p_Thue_GTGT, p_Tk, p_Tk_Du, p_No_Co, p_So_Luong, p_Gia, p_Tien, p_Tien3,
      p_Hoa_Don, p_Thue_XNK, p_TSCD_CK, p_Dieu_Chinh, p_Hang_NLTS, p_Loai_Vat, p_UserName, p_Ngay_Ct);
    SET p_Result = 1;
  END IF;
END //

-- Re-posts general voucher p_Stt: one row per Ctk0 entry, Tk_Du from the other entry made from the
-- same sheet line (Stt_Nv 1 with 2, 3 with 4, ...).
CREATE PROCEDURE UpdateSoCai(IN p_Stt VARCHAR(20))
BEGIN
  DELETE FROM SoCai WHERE Stt = p_Stt;
  INSERT INTO SoCai (Stt, Ma_DvCs, Ma_Ct, Ngay_Ct, So_Ct, Tk, Tk_Du, Ps_No, Ps_Co, Ma_Dt, Dien_Giai)
  SELECT h.Stt, h.Ma_DvCs, h.Ma_Ct, h.Ngay_Ct, h.So_Ct, l.Tk, d.Tk,
    IF(l.No_Co = 'N', l.Tien, 0), IF(l.No_Co = 'C', l.Tien, 0), l.Ma_Dt, l.Dien_Giai
  FROM Ctk h JOIN Ctk0 l ON l.Stt = h.Stt
    LEFT JOIN Ctk0 d ON d.Stt = l.Stt AND d.Stt_Nv = IF(l.Stt_Nv % 2 = 1, l.Stt_Nv + 1, l.Stt_Nv - 1)
  WHERE h.Stt = p_Stt
  ORDER BY l.Stt_Nv;
END //

-- Re-posts stock voucher p_Stt from its Ctv header and Ctv0 lines: each posting (debit account,
-- credit account, amount) gives a debit row and a credit row.
CREATE PROCEDURE UpdateSoCaiV(IN p_Kieu VARCHAR(1), IN p_Stt VARCHAR(20), IN p_UserName VARCHAR(8))
BEGIN
  DELETE FROM SoCai WHERE Stt = p_Stt;
  INSERT INTO SoCai (Stt, Ma_DvCs, Ma_Ct, Ngay_Ct, So_Ct, Tk, Tk_Du, Ps_No, Ps_Co, Ma_Dt, Dien_Giai)
  SELECT h.Stt, h.Ma_DvCs, h.Ma_Ct, h.Ngay_Ct, h.So_Ct,
    IF(s.No_Co = 'N', p.Tk_No, p.Tk_Co), IF(s.No_Co = 'N', p.Tk_Co, p.Tk_No),
    IF(s.No_Co = 'N', p.Tien, 0), IF(s.No_Co = 'C', p.Tien, 0), h.Ma_Dt, h.Dien_Giai0
  FROM Ctv h
    JOIN (SELECT l.Stt, IF(v.Nh_Ct = '1', l.Tk_Du, v.Tk) AS Tk_No, IF(v.Nh_Ct = '1', v.Tk, l.Tk_Du) AS Tk_Co,
            l.Tien, 1 AS Loai
          FROM Ctv v JOIN Ctv0 l ON l.Stt = v.Stt WHERE v.Stt = p_Stt AND l.Tien <> 0
          UNION ALL
          SELECT l.Stt, IF(v.Nh_Ct = '2', v.Tk2, l.Tk_Du2), IF(v.Nh_Ct = '2', l.Tk_Du2, v.Tk2), l.Tien2, 2
          FROM Ctv v JOIN Ctv0 l ON l.Stt = v.Stt WHERE v.Stt = p_Stt AND l.Tien2 <> 0
          UNION ALL
          SELECT v.Stt, v.Tk3, v.Tk_Du3, v.TTien3, 3
          FROM Ctv v WHERE v.Stt = p_Stt AND v.TTien3 <> 0) p ON p.Stt = h.Stt
    JOIN (SELECT 'N' AS No_Co UNION ALL SELECT 'C') s
  WHERE h.Stt = p_Stt
  ORDER BY p.Loai, s.No_Co DESC;
END //

DELIMITER ;
