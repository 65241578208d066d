-- SQLite stand-in of the SQL Server database, for runs and tests here.
-- Creates every table of the four contexts (Identity's included) and seeds the roles Admin and
-- Engineer and the first administrator, admin@scada.local with the password Admin@123.

CREATE TABLE "AspNetRoles" (
    "Id" TEXT NOT NULL CONSTRAINT "PK_AspNetRoles" PRIMARY KEY,
    "Name" TEXT NULL,
    "NormalizedName" TEXT NULL,
    "ConcurrencyStamp" TEXT NULL
);

CREATE TABLE "AspNetUsers" (
    "Id" TEXT NOT NULL CONSTRAINT "PK_AspNetUsers" PRIMARY KEY,
    "PasswordHash" TEXT NULL,
    "UserName" TEXT NULL,
    "NormalizedUserName" TEXT NULL,
    "Email" TEXT NULL,
    "NormalizedEmail" TEXT NULL,
    "EmailConfirmed" INTEGER NOT NULL,
    "SecurityStamp" TEXT NULL,
    "ConcurrencyStamp" TEXT NULL,
    "PhoneNumber" TEXT NULL,
    "PhoneNumberConfirmed" INTEGER NOT NULL,
    "TwoFactorEnabled" INTEGER NOT NULL,
    "LockoutEnd" TEXT NULL,
    "LockoutEnabled" INTEGER NOT NULL,
    "AccessFailedCount" INTEGER NOT NULL
);

CREATE TABLE "AspNetRoleClaims" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_AspNetRoleClaims" PRIMARY KEY AUTOINCREMENT,
    "RoleId" TEXT NOT NULL,
    "ClaimType" TEXT NULL,
    "ClaimValue" TEXT NULL,
    CONSTRAINT "FK_AspNetRoleClaims_AspNetRoles_RoleId" FOREIGN KEY ("RoleId") REFERENCES "AspNetRoles" ("Id") ON DELETE CASCADE
);

CREATE TABLE "AspNetUserClaims" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_AspNetUserClaims" PRIMARY KEY AUTOINCREMENT,
    "UserId" TEXT NOT NULL,
    "ClaimType" TEXT NULL,
    "ClaimValue" TEXT NULL,
    CONSTRAINT "FK_AspNetUserClaims_AspNetUsers_UserId" FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE
);

CREATE TABLE "AspNetUserLogins" (
    "LoginProvider" TEXT NOT NULL,
    "ProviderKey" TEXT NOT NULL,
    "ProviderDisplayName" TEXT NULL,
    "UserId" TEXT NOT NULL,
    CONSTRAINT "PK_AspNetUserLogins" PRIMARY KEY ("LoginProvider", "ProviderKey"),
    CONSTRAINT "FK_AspNetUserLogins_AspNetUsers_UserId" FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE
);

CREATE TABLE "AspNetUserRoles" (
    "UserId" TEXT NOT NULL,
    "RoleId" TEXT NOT NULL,
    CONSTRAINT "PK_AspNetUserRoles" PRIMARY KEY ("UserId", "RoleId"),
    CONSTRAINT "FK_AspNetUserRoles_AspNetRoles_RoleId" FOREIGN KEY ("RoleId") REFERENCES "AspNetRoles" ("Id") ON DELETE CASCADE,
    CONSTRAINT "FK_AspNetUserRoles_AspNetUsers_UserId" FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE
);

CREATE TABLE "AspNetUserTokens" (
    "UserId" TEXT NOT NULL,
    "LoginProvider" TEXT NOT NULL,
    "Name" TEXT NOT NULL,
    "Value" TEXT NULL,
    CONSTRAINT "PK_AspNetUserTokens" PRIMARY KEY ("UserId", "LoginProvider", "Name"),
    CONSTRAINT "FK_AspNetUserTokens_AspNetUsers_UserId" FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE
);

CREATE INDEX "IX_AspNetRoleClaims_RoleId" ON "AspNetRoleClaims" ("RoleId");

CREATE UNIQUE INDEX "RoleNameIndex" ON "AspNetRoles" ("NormalizedName");

CREATE INDEX "IX_AspNetUserClaims_UserId" ON "AspNetUserClaims" ("UserId");

CREATE INDEX "IX_AspNetUserLogins_UserId" ON "AspNetUserLogins" ("UserId");

CREATE INDEX "IX_AspNetUserRoles_RoleId" ON "AspNetUserRoles" ("RoleId");

CREATE INDEX "EmailIndex" ON "AspNetUsers" ("NormalizedEmail");

CREATE UNIQUE INDEX "UserNameIndex" ON "AspNetUsers" ("NormalizedUserName");

CREATE TABLE "Device_Alarm_Log" (
    "LogId" INTEGER NOT NULL CONSTRAINT "PK_Device_Alarm_Log" PRIMARY KEY AUTOINCREMENT,
    "DeviceName" TEXT NOT NULL,
    "Location" TEXT NOT NULL,
    "Value" TEXT NULL,
    "AlarmType" TEXT NOT NULL,
    "LoggedAt" datetime NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE "Device_Config" (
    "ConfigId" INTEGER NOT NULL CONSTRAINT "PK_Device_Config" PRIMARY KEY AUTOINCREMENT,
    "DeviceName" TEXT NOT NULL,
    "Location" TEXT NOT NULL,
    "IPAddress" TEXT NOT NULL,
    "Port" INTEGER NOT NULL,
    "SlaveId" INTEGER NOT NULL,
    "RegisterAddress" INTEGER NOT NULL,
    "RegisterType" TEXT NULL,
    "DataType" TEXT NULL,
    "ScaleFactor" TEXT NULL,
    "ParameterName" TEXT NULL,
    "Unit" TEXT NULL,
    "RangeMin" TEXT NULL,
    "RangeMax" TEXT NULL,
    "LowAlarm" TEXT NULL,
    "HighAlarm" TEXT NULL,
    "IsActive" INTEGER NOT NULL,
    "CreatedAt" datetime NOT NULL
);

CREATE TABLE "SCADA_Device_Config" (
    "ConfigId" INTEGER NOT NULL CONSTRAINT "PK_SCADA_Device_Config" PRIMARY KEY AUTOINCREMENT,
    "DeviceName" TEXT NOT NULL,
    "Location" TEXT NOT NULL,
    "IPAddress" TEXT NOT NULL,
    "Port" INTEGER NOT NULL DEFAULT (((502))),
    "SlaveId" INTEGER NOT NULL,
    "RegisterAddress" INTEGER NOT NULL,
    "RegisterType" TEXT NOT NULL,
    "DataType" TEXT NOT NULL,
    "ScaleFactor" TEXT NOT NULL,
    "ParameterName" TEXT NOT NULL,
    "Unit" TEXT NOT NULL,
    "RangeMin" TEXT NOT NULL,
    "RangeMax" TEXT NOT NULL,
    "IsActive" INTEGER NOT NULL DEFAULT (((1))),
    "CreatedAt" datetime NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE "SCADA_Device_Log" (
    "LogId" INTEGER NOT NULL CONSTRAINT "PK_SCADA_Device_Log" PRIMARY KEY AUTOINCREMENT,
    "DeviceName" TEXT NOT NULL,
    "Location" TEXT NOT NULL,
    "Value" TEXT NOT NULL,
    "LoggedAt" datetime NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE "PortSettings" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_PortSettings" PRIMARY KEY AUTOINCREMENT,
    "Sim7600ComPort" TEXT NOT NULL,
    "BaudRate" INTEGER NOT NULL DEFAULT (((115200))),
    "SmsEnabled" INTEGER NOT NULL DEFAULT (((1))),
    "CallEnabled" INTEGER NOT NULL DEFAULT (((1))),
    "TestMobileNumber" TEXT NULL,
    "ModifiedOn" datetime NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE "UserNotification" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_UserNotification" PRIMARY KEY AUTOINCREMENT,
    "EmpID" TEXT NULL,
    "EmpName" TEXT NULL,
    "MobilePhone" TEXT NULL,
    "Email" TEXT NULL,
    "UserRole" TEXT NULL,
    "Department" TEXT NULL,
    "CreatedAt" datetime2 NOT NULL DEFAULT (datetime('now'))
);

INSERT INTO "AspNetRoles" (Id, Name, NormalizedName, ConcurrencyStamp) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0001', 'Admin', 'ADMIN', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e00a1');
INSERT INTO "AspNetRoles" (Id, Name, NormalizedName, ConcurrencyStamp) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0002', 'Engineer', 'ENGINEER', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e00a2');
INSERT INTO "AspNetUsers" (Id, UserName, NormalizedUserName, Email, NormalizedEmail, EmailConfirmed, PasswordHash, SecurityStamp, ConcurrencyStamp, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0010', 'admin@scada.local', 'ADMIN@SCADA.LOCAL', 'admin@scada.local', 'ADMIN@SCADA.LOCAL', 1, 'AQAAAAIAAYagAAAAED+BaqsjgugieubUe2RZT2lEZe4RFVUYY9qcurKzPpDgqEm7dZhuHdpF8yl30bo83A==', 'Q4XK7ZP2M3JH6TNV5RWB8YCD9EFG2HJK', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e00b0', 0, 0, 1, 0);
INSERT INTO "AspNetUserRoles" (UserId, RoleId) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0010', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0001');
