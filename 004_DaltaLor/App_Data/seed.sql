-- The data a first start needs: one organization's settings and its administrator, who signs in
-- as admin@example.org (the sign-in stand-in's stubs/SignInBackend/users.txt holds the password).
-- No licence key: K1 stays empty (LicenseKey, a required column, is the empty GUID), so the
-- application shows its licence message. Its default currency is currency 1, USD (the Excel table
-- import gives it to a currency cell that names none).
-- Tables of 012_CyleFen/Database/schema.sql (AppSettings, Currencies, CurrenciesLNGs, Languages,
-- Organizations: the units, OrganizationLNGs, Users); GUIDs are text (BinaryGUID=False).
INSERT INTO AppSettings (OrganizationIdentifier, OrganizationName, LicenseKey, DefaultCulture, HasLogo, DefaultCurrencyId)
VALUES ('6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91', 'Example organization', '00000000-0000-0000-0000-000000000000', 'en-US', 0, 1);

INSERT INTO Currencies (CurrencyID, OrganizationIdentifier, Rate, DisplayOrder, Inactive, Locked, ExternalID, DateCreated)
VALUES (1, '6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91', 1.0, 1, 0, 0, 'USD', CURRENT_TIMESTAMP);

INSERT INTO CurrenciesLNGs (CultureId, CurrencyID, DescShort, DescLong, OrganizationIdentifier)
VALUES ('en-US', 1, 'USD', 'US dollar', '6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91');

INSERT INTO Languages (OrganizationIdentifier, CultureId, LanguageName, LocationName, LanguageNameAtLanguage, LocationNameAtLanguage, Locked)
VALUES ('6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91', 'en-US', 'English', 'United States', 'English', 'United States', 1);

INSERT INTO Organizations (UnitID, OrganizationIdentifier, UnitLevel, ParentUnitID, DisplayOrder, Inactive, Locked)
VALUES (1, '6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91', 0, NULL, 1, 0, 0);

INSERT INTO OrganizationLNGs (OrganizationIdentifier, UnitID, CultureId, DescShort, DescLong)
VALUES ('6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91', 1, 'en-US', 'Example organization', 'Example organization');

INSERT INTO Users (UserID, OrganizationIdentifier, AccessIdentifier, UnitID, FirstName, LastName, UICutlture, eMail1,
                   SysAdmin, SuperAdmin, Unrestricted, AddContracts, DeleteContracts, DefaultRoleID, DateCreated, IsRobot)
VALUES (1, '6a5c1e2f-8d3b-4c7a-9e21-0b4f3d5a7c91', 'admin@example.org', 1, 'Admin', 'Administrator', 'en-US', 'admin@example.org',
        1, 1, 1, 1, 1, NULL, CURRENT_TIMESTAMP, 0);
