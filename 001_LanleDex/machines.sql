-- The table of the terminals that LanleDex serves (src/Machine.cs): one row per terminal, found
-- by its serial number SN. Columns left NULL keep Machine's defaults when a row is read.
CREATE TABLE IF NOT EXISTS machines (
  DevName VARCHAR(100) NULL,
  SN VARCHAR(50) NOT NULL,
  Stamp VARCHAR(50) NULL,
  OpStamp VARCHAR(50) NULL,
  PhotoStamp VARCHAR(50) NULL,
  ErrorDelay INT NULL,
  Delay INT NULL,
  TransTimes VARCHAR(100) NULL,
  TransInterval VARCHAR(20) NULL,
  TransFlag VARCHAR(200) NULL,
  RealTime VARCHAR(10) NULL,
  Encrypt INT NULL,
  DevVar VARCHAR(100) NULL,
  UserCount INT NULL,
  FpCount INT NULL,
  LogCount INT NULL,
  IPAddress VARCHAR(50) NULL,
  RegisterCode VARCHAR(50) NULL,
  SessionID VARCHAR(50) NULL,
  DevType VARCHAR(50) NULL,
  FirmVer VARCHAR(100) NULL,
  PushVer VARCHAR(50) NULL,
  MaxPackageSize INT NULL,
  KEY SN (SN)
);
