-- Schema of AdvanceDB.db (%SystemDrive%\PELRAVEL\RAMDisk\AdvanceDB.db), read by Class_SQLite:
-- the files and folders that the service copies onto the RAM drive at logon.
CREATE TABLE Advance (
    UsingType TEXT NOT NULL,  -- "File" or "Folder"
    Name      TEXT NOT NULL,  -- name on the drive: the file's or the folder's own name
    FullPath  TEXT NOT NULL   -- where it is copied from
);
