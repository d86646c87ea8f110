-- Settings of the POSBC service (ServerPosBcService.Settings.SettingsMain), kept in the data server's
-- database: one row a setting.
create table if not exists POSBCSETTINGS (SETTINGKEY varchar(64) primary key, SETTINGVALUE text);
