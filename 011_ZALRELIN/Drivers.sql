-- The driver database (Drivers.db), as the build makes it beside the program from this schema:
-- the vendors (t_devicebaseinfo) and the models by vendor and product ID (t_deviceinfo) that
-- USBDriverManager looks a USB device up in. IDs are four lower-case hex digits; osplatform is a
-- DeviceOSPlatform (1 Android, 2 iOS, 3 Symbian, 4 Windows); the higher sort is matched first.
create table t_devicebaseinfo (vid varchar(4) not null, manufacturer varchar(256), smallicon varchar(256), largeicon varchar(256), driverurl varchar(256));
create table t_deviceinfo (vid varchar(4) not null, pid varchar(4) not null, manufacturer varchar(256), model varchar(256), alias varchar(256), namepatten varchar(256), osplatform int not null, smallicon varchar(256), largeicon varchar(256), sort int);
-- A Nokia phone (vendor 0421) in PC Suite mode is a Symbian phone.
insert into t_deviceinfo (vid, pid, manufacturer, model, alias, namepatten, osplatform, smallicon, largeicon, sort) values ('0421', '0335', 'Nokia', 'N8-00', 'Nokia N8', '', 3, '', '', 0);
