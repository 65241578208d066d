-- T-SQL schema of the SCADA database for SQL Server.
-- Creates every table of the four contexts (Identity's included) and seeds the roles Admin and
-- Engineer and the first administrator, admin@scada.local with the password Admin@123.

CREATE TABLE [AspNetRoles] (
    [Id] nvarchar(450) NOT NULL,
    [Name] nvarchar(256) NULL,
    [NormalizedName] nvarchar(256) NULL,
    [ConcurrencyStamp] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetRoles] PRIMARY KEY ([Id])
);
GO
CREATE TABLE [AspNetUsers] (
    [Id] nvarchar(450) NOT NULL,
    [PasswordHash] nvarchar(max) NULL,
    [UserName] nvarchar(256) NULL,
    [NormalizedUserName] nvarchar(256) NULL,
    [Email] nvarchar(256) NULL,
    [NormalizedEmail] nvarchar(256) NULL,
    [EmailConfirmed] bit NOT NULL,
    [SecurityStamp] nvarchar(max) NULL,
    [ConcurrencyStamp] nvarchar(max) NULL,
    [PhoneNumber] nvarchar(max) NULL,
    [PhoneNumberConfirmed] bit NOT NULL,
    [TwoFactorEnabled] bit NOT NULL,
    [LockoutEnd] datetimeoffset NULL,
    [LockoutEnabled] bit NOT NULL,
    [AccessFailedCount] int NOT NULL,
    CONSTRAINT [PK_AspNetUsers] PRIMARY KEY ([Id])
);
GO
CREATE TABLE [AspNetRoleClaims] (
    [Id] int NOT NULL IDENTITY,
    [RoleId] nvarchar(450) NOT NULL,
    [ClaimType] nvarchar(max) NULL,
    [ClaimValue] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetRoleClaims] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_AspNetRoleClaims_AspNetRoles_RoleId] FOREIGN KEY ([RoleId]) REFERENCES [AspNetRoles] ([Id]) ON DELETE CASCADE
);
GO
CREATE TABLE [AspNetUserClaims] (
    [Id] int NOT NULL IDENTITY,
    [UserId] nvarchar(450) NOT NULL,
    [ClaimType] nvarchar(max) NULL,
    [ClaimValue] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetUserClaims] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_AspNetUserClaims_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO
CREATE TABLE [AspNetUserLogins] (
    [LoginProvider] nvarchar(450) NOT NULL,
    [ProviderKey] nvarchar(450) NOT NULL,
    [ProviderDisplayName] nvarchar(max) NULL,
    [UserId] nvarchar(450) NOT NULL,
    CONSTRAINT [PK_AspNetUserLogins] PRIMARY KEY ([LoginProvider], [ProviderKey]),
    CONSTRAINT [FK_AspNetUserLogins_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO
CREATE TABLE [AspNetUserRoles] (
    [UserId] nvarchar(450) NOT NULL,
    [RoleId] nvarchar(450) NOT NULL,
    CONSTRAINT [PK_AspNetUserRoles] PRIMARY KEY ([UserId], [RoleId]),
    CONSTRAINT [FK_AspNetUserRoles_AspNetRoles_RoleId] FOREIGN KEY ([RoleId]) REFERENCES [AspNetRoles] ([Id]) ON DELETE CASCADE,
    CONSTRAINT [FK_AspNetUserRoles_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO
CREATE TABLE [AspNetUserTokens] (
    [UserId] nvarchar(450) NOT NULL,
    [LoginProvider] nvarchar(450) NOT NULL,
    [Name] nvarchar(450) NOT NULL,
    [Value] nvarchar(max) NULL,
    CONSTRAINT [PK_AspNetUserTokens] PRIMARY KEY ([UserId], [LoginProvider], [Name]),
    CONSTRAINT [FK_AspNetUserTokens_AspNetUsers_UserId] FOREIGN KEY ([UserId]) REFERENCES [AspNetUsers] ([Id]) ON DELETE CASCADE
);
GO
CREATE INDEX [IX_AspNetRoleClaims_RoleId] ON [AspNetRoleClaims] ([RoleId]);
GO
CREATE UNIQUE INDEX [RoleNameIndex] ON [AspNetRoles] ([NormalizedName]) WHERE [NormalizedName] IS NOT NULL;
GO
CREATE INDEX [IX_AspNetUserClaims_UserId] ON [AspNetUserClaims] ([UserId]);
GO
CREATE INDEX [IX_AspNetUserLogins_UserId] ON [AspNetUserLogins] ([UserId]);
GO
CREATE INDEX [IX_AspNetUserRoles_RoleId] ON [AspNetUserRoles] ([RoleId]);
GO
CREATE INDEX [EmailIndex] ON [AspNetUsers] ([NormalizedEmail]);
GO
CREATE UNIQUE INDEX [UserNameIndex] ON [AspNetUsers] ([NormalizedUserName]) WHERE [NormalizedUserName] IS NOT NULL;
GO
CREATE TABLE [dbo].[Device_Alarm_Log] (
    [LogId] bigint NOT NULL IDENTITY,
    [DeviceName] nvarchar(max) NOT NULL,
    [Location] nvarchar(max) NOT NULL,
    [Value] decimal(18,2) NULL,
    [AlarmType] nvarchar(max) NOT NULL,
    [LoggedAt] datetime NOT NULL DEFAULT ((getdate())),
    CONSTRAINT [PK_Device_Alarm_Log] PRIMARY KEY ([LogId])
);
GO
CREATE TABLE [dbo].[Device_Config] (
    [ConfigId] int NOT NULL IDENTITY,
    [DeviceName] nvarchar(max) NOT NULL,
    [Location] nvarchar(max) NOT NULL,
    [IPAddress] nvarchar(max) NOT NULL,
    [Port] int NOT NULL,
    [SlaveId] tinyint NOT NULL,
    [RegisterAddress] int NOT NULL,
    [RegisterType] nvarchar(max) NULL,
    [DataType] nvarchar(max) NULL,
    [ScaleFactor] decimal(18,2) NULL,
    [ParameterName] nvarchar(max) NULL,
    [Unit] nvarchar(max) NULL,
    [RangeMin] decimal(18,2) NULL,
    [RangeMax] decimal(18,2) NULL,
    [LowAlarm] decimal(18,2) NULL,
    [HighAlarm] decimal(18,2) NULL,
    [IsActive] bit NOT NULL,
    [CreatedAt] datetime NOT NULL,
    CONSTRAINT [PK_Device_Config] PRIMARY KEY ([ConfigId])
);
GO
CREATE TABLE [dbo].[SCADA_Device_Config] (
    [ConfigId] int NOT NULL IDENTITY,
    [DeviceName] nvarchar(max) NOT NULL,
    [Location] nvarchar(max) NOT NULL,
    [IPAddress] nvarchar(max) NOT NULL,
    [Port] int NOT NULL DEFAULT (((502))),
    [SlaveId] tinyint NOT NULL,
    [RegisterAddress] int NOT NULL,
    [RegisterType] nvarchar(max) NOT NULL,
    [DataType] nvarchar(max) NOT NULL,
    [ScaleFactor] decimal(18,2) NOT NULL,
    [ParameterName] nvarchar(max) NOT NULL,
    [Unit] nvarchar(max) NOT NULL,
    [RangeMin] decimal(18,2) NOT NULL,
    [RangeMax] decimal(18,2) NOT NULL,
    [IsActive] bit NOT NULL DEFAULT (((1))),
    [CreatedAt] datetime NOT NULL DEFAULT ((getdate())),
    CONSTRAINT [PK_SCADA_Device_Config] PRIMARY KEY ([ConfigId])
);
GO
CREATE TABLE [dbo].[SCADA_Device_Log] (
    [LogId] bigint NOT NULL IDENTITY,
    [DeviceName] nvarchar(max) NOT NULL,
    [Location] nvarchar(max) NOT NULL,
    [Value] decimal(18,2) NOT NULL,
    [LoggedAt] datetime NOT NULL DEFAULT ((getdate())),
    CONSTRAINT [PK_SCADA_Device_Log] PRIMARY KEY ([LogId])
);
GO
CREATE TABLE [dbo].[PortSettings] (
    [Id] int NOT NULL IDENTITY,
    [Sim7600ComPort] nvarchar(50) NOT NULL,
    [BaudRate] int NOT NULL DEFAULT (((115200))),
    [SmsEnabled] bit NOT NULL DEFAULT (((1))),
    [CallEnabled] bit NOT NULL DEFAULT (((1))),
    [TestMobileNumber] nvarchar(20) NULL,
    [ModifiedOn] datetime NOT NULL DEFAULT ((getdate())),
    CONSTRAINT [PK_PortSettings] PRIMARY KEY ([Id])
);
GO
CREATE TABLE [dbo].[UserNotification] (
    [Id] int NOT NULL IDENTITY,
    [EmpID] nvarchar(200) NULL,
    [EmpName] nvarchar(200) NULL,
    [MobilePhone] nvarchar(200) NULL,
    [Email] nvarchar(200) NULL,
    [UserRole] nvarchar(200) NULL,
    [Department] nvarchar(200) NULL,
    [CreatedAt] datetime2 NOT NULL DEFAULT ((sysutcdatetime())),
    CONSTRAINT [PK_UserNotification] PRIMARY KEY ([Id])
);
GO
INSERT INTO [AspNetRoles] (Id, Name, NormalizedName, ConcurrencyStamp) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0001', 'Admin', 'ADMIN', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e00a1');
INSERT INTO [AspNetRoles] (Id, Name, NormalizedName, ConcurrencyStamp) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0002', 'Engineer', 'ENGINEER', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e00a2');
INSERT INTO [AspNetUsers] (Id, UserName, NormalizedUserName, Email, NormalizedEmail, EmailConfirmed, PasswordHash, SecurityStamp, ConcurrencyStamp, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0010', 'admin@scada.local', 'ADMIN@SCADA.LOCAL', 'admin@scada.local', 'ADMIN@SCADA.LOCAL', 1, 'AQAAAAIAAYagAAAAED+BaqsjgugieubUe2RZT2lEZe4RFVUYY9qcurKzPpDgqEm7dZhuHdpF8yl30bo83A==', 'Q4XK7ZP2M3JH6TNV5RWB8YCD9EFG2HJK', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e00b0', 0, 0, 1, 0);
INSERT INTO [AspNetUserRoles] (UserId, RoleId) VALUES ('6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0010', '6f1c6d1e-0a51-4c1b-9d57-5b0f1a2e0001');
GO
