-- Database TPGE: the test set's session, masks, received traffic and look-up tables (PostgreSQL dialect, schema dbo).

-- Session variables: own aircraft and display settings.
CREATE TABLE sessionVariables (
    varName varchar(50) PRIMARY KEY,
    intValue int,
    floatValue float8
);
INSERT INTO sessionVariables (varName, intValue, floatValue) VALUES
    ('ownLat', 0, 0), ('ownLng', 0, 0), ('ownAlt', 0, 0), ('ownVelNS', 0, 0), ('ownVelEW', 0, 0),
    ('ownVerticalRate', 0, 0), ('ownMSAddress', 0, 0), ('ownHeading', 0, 0), ('DO-260', 0, 0), ('OEM', 0, 0),
    ('msaddresshexformat', 0, 0), ('relativeTime', 0, 0), ('squitterId2decode', 0, 0), ('forceGray', 0, 0), ('t0', 0, 0),
    ('xpdrTrigger', 0, 0);

CREATE FUNCTION sp_SetSessionVariable(pVarName text, pfloatValue float8) RETURNS void LANGUAGE sql AS $$
    UPDATE sessionVariables SET floatValue = pfloatValue WHERE varName = pVarName
$$;

CREATE FUNCTION sp_SetSessionVarInitValue(pVarName text, pintValue int) RETURNS void LANGUAGE sql AS $$
    UPDATE sessionVariables SET intValue = pintValue, floatValue = pintValue WHERE varName = pVarName
$$;

CREATE FUNCTION setRelativeTime("on" int) RETURNS void LANGUAGE sql AS $$
    SELECT sp_SetSessionVarInitValue('relativeTime', "on")
$$;

CREATE FUNCTION setMSAddressHexFormat("on" int) RETURNS void LANGUAGE sql AS $$
    SELECT sp_SetSessionVarInitValue('msaddresshexformat', "on")
$$;

-- Bit helpers. Bits are numbered from 1, bit 1 the most significant bit of byte 0 (Annex 10 numbering).
CREATE FUNCTION bin2bits(b bytea) RETURNS varbit LANGUAGE sql IMMUTABLE AS $$
    SELECT ('x' || encode(b, 'hex'))::varbit
$$;

CREATE FUNCTION bits2bin(v varbit) RETURNS bytea LANGUAGE sql IMMUTABLE AS $$
    SELECT decode(coalesce(string_agg(lpad(to_hex(substring(v FROM i * 8 + 1 FOR 8)::bit(8)::int), 2, '0'), '' ORDER BY i), ''), 'hex')
    FROM generate_series(0, (length(v) + 7) / 8 - 1) AS i
$$;

-- The unsigned value of bits startBit .. startBit + maxBits - 1.
CREATE FUNCTION bitsValue(b bytea, startBit int, maxBits int) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$
    SELECT lpad(substring(bin2bits(b) FROM startBit FOR maxBits)::text, 64, '0')::bit(64)::bigint
$$;

-- b with bits startBit .. startBit + maxBits - 1 replaced by val.
CREATE FUNCTION putBits(b bytea, startBit int, maxBits int, val bigint) RETURNS bytea LANGUAGE sql IMMUTABLE AS $$
    SELECT bits2bin(overlay(bin2bits(b) PLACING right(val::bit(64)::text, maxBits)::varbit FROM startBit FOR maxBits))
$$;

-- A frame of lengthBits zero bits with each value put at its start bit.
CREATE FUNCTION bitsOf(lengthBits int, startBits int[], maxBits int[], vals bigint[]) RETURNS bytea LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    b bytea := decode(repeat('00', lengthBits / 8), 'hex');
BEGIN
    FOR i IN 1 .. coalesce(array_length(startBits, 1), 0) LOOP
        b := putBits(b, startBits[i], maxBits[i], vals[i]);
    END LOOP;
    RETURN b;
END
$$;

-- Upper-case hexadecimal of the first length bits.
CREATE FUNCTION util_varbinToHexstr(bin bytea, length int) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT upper(substr(encode(bin, 'hex'), 1, (length + 3) / 4))
$$;

-- Frame types: DFn is n, UFn is 32 + n, UAT is 64.
CREATE TABLE bin_frameTypes (
    typeId int PRIMARY KEY,
    typeName varchar(20) NOT NULL,
    uplink int NOT NULL
);
INSERT INTO bin_frameTypes (typeId, typeName, uplink)
    SELECT n, 'DF' || n, 0 FROM unnest(ARRAY[0, 4, 5, 11, 16, 17, 18, 19, 20, 21, 24]) AS n
    UNION ALL SELECT 32 + n, 'UF' || n, 1 FROM unnest(ARRAY[0, 4, 5, 11, 16, 20, 21, 24]) AS n
    UNION ALL SELECT 64, 'UAT', 0;

CREATE TABLE filterGroups (
    GroupId int PRIMARY KEY,
    Name varchar(50) NOT NULL,
    IsFFS int NOT NULL,
    IsXPDR int NOT NULL,
    Active int NOT NULL
);
INSERT INTO filterGroups (GroupId, Name, IsFFS, IsXPDR, Active) VALUES
    (1, 'Mode S Replies', 0, 1, 1),
    (2, 'Extended Squitters', 0, 1, 1),
    (3, 'Comm-B Registers', 0, 1, 0),
    (4, 'Uplink Interrogations', 1, 0, 1),
    (5, 'ACAS Messages', 1, 0, 1),
    (6, 'UAT', 0, 0, 1);

-- A frame belongs to the mask whose frame AND mask = pattern, the one with most mask bits winning.
CREATE TABLE binMask (
    maskId int PRIMARY KEY,
    MaskName varchar(100) NOT NULL,
    mask bytea NOT NULL,
    pattern bytea NOT NULL,
    length int NOT NULL,
    type int NOT NULL REFERENCES bin_frameTypes (typeId),
    filterGroup int NOT NULL REFERENCES filterGroups (GroupId),
    defaulttplffs int NOT NULL DEFAULT 0,
    registernumber int NOT NULL DEFAULT 0,
    trap int NOT NULL DEFAULT 1,
    hilite int NOT NULL DEFAULT 0,
    description varchar(200)
);
INSERT INTO binMask (maskId, MaskName, length, type, filterGroup, defaulttplffs, registernumber, description, mask, pattern)
    SELECT id, name, len, typ, grp, dflt, reg, note,
           bitsOf(len, starts, widths, ARRAY(SELECT (1::bigint << w) - 1 FROM unnest(widths) AS w)),
           bitsOf(len, starts, widths, vals)
    FROM (VALUES
        (1, 'DF0 Short Air-Air Surveillance', 56, 0, 5, 0, 0, 'ACAS short reply to UF0', '{1}'::int[], '{5}'::int[], '{0}'::bigint[]),
        (2, 'DF4 Surveillance Altitude Reply', 56, 4, 1, 0, 0, 'Altitude reply to UF4', '{1}', '{5}', '{4}'),
        (3, 'DF5 Surveillance Identity Reply', 56, 5, 1, 0, 0, 'Identity reply to UF5', '{1}', '{5}', '{5}'),
        (4, 'DF16 Reply Long Air-Air Surveillance', 112, 16, 5, 0, 0, 'ACAS long reply to UF16', '{1}', '{5}', '{16}'),
        (5, 'DF11 All-Call Reply', 56, 11, 1, 11, 0, 'All-call reply or acquisition squitter', '{1}', '{5}', '{11}'),
        (6, 'DF17 Extended Squitter', 112, 17, 2, 0, 0, 'ADS-B extended squitter', '{1}', '{5}', '{17}'),
        (7, 'DF17 Aircraft Identification', 112, 17, 2, 17, 0, 'ADS-B identification and category, TC 4', '{1,33}', '{5,5}', '{17,4}'),
        (8, 'DF17 Airborne Position', 112, 17, 2, 17, 0, 'ADS-B airborne position, barometric altitude, TC 11', '{1,33}', '{5,5}', '{17,11}'),
        (9, 'DF17 Airborne Velocity', 112, 17, 2, 17, 0, 'ADS-B airborne velocity over ground, TC 19', '{1,33,38}', '{5,5,3}', '{17,19,1}'),
        (10, 'DF18 Extended Squitter Non-Transponder', 112, 18, 2, 0, 0, 'Extended squitter from a non-transponder device', '{1}', '{5}', '{18}'),
        (11, 'DF20', 112, 20, 3, 0, 0, 'Comm-B altitude reply', '{1}', '{5}', '{20}'),
        (12, 'DF21', 112, 21, 3, 0, 0, 'Comm-B identity reply', '{1}', '{5}', '{21}'),
        (13, 'DF20 BDS 1,0 Data Link Capability', 112, 20, 3, 20, 16, 'Comm-B register 1,0', '{1,33}', '{5,8}', '{20,16}'),
        (14, 'DF20 BDS 2,0 Aircraft Identification', 112, 20, 3, 20, 32, 'Comm-B register 2,0', '{1,33}', '{5,8}', '{20,32}'),
        (15, 'UF0 Short Air-Air Surveillance', 56, 32, 4, 0, 0, 'ACAS short interrogation', '{1}', '{5}', '{0}'),
        (16, 'UF4 Surveillance Altitude Request', 56, 36, 4, 0, 0, 'Altitude interrogation', '{1}', '{5}', '{4}'),
        (17, 'UF5 Surveillance Identity Request', 56, 37, 4, 0, 0, 'Identity interrogation', '{1}', '{5}', '{5}'),
        (18, 'UF11 Mode S Only All-Call', 56, 43, 4, 0, 0, 'All-call interrogation', '{1}', '{5}', '{11}'),
        (19, 'UF16 Broadcast RA', 112, 48, 5, 0, 0, 'ACAS resolution advisory broadcast, UDS 3,2', '{1,33}', '{5,8}', '{16,50}'),
        (20, 'UF16 ACAS Coordination', 112, 48, 5, 0, 0, 'ACAS coordination interrogation, UDS 3,0', '{1,33}', '{5,8}', '{16,48}'),
        (21, 'UF20 Ground Station Comm-A', 112, 52, 4, 0, 0, 'Comm-A altitude interrogation', '{1}', '{5}', '{20}'),
        (22, 'UAT Basic ADS-B Payload', 144, 64, 6, 0, 0, 'UAT basic ADS-B message, payload type 0', '{1}', '{5}', '{0}')
    ) AS m (id, name, len, typ, grp, dflt, reg, note, starts, widths, vals);

-- Descriptive values of coded fields.
CREATE TABLE CodeDescriptiveValues (
    codingId int NOT NULL,
    Version int NOT NULL,
    code int NOT NULL,
    string varchar(60) NOT NULL,
    PRIMARY KEY (codingId, Version, code)
);
INSERT INTO CodeDescriptiveValues (codingId, Version, code, string) VALUES
    (1, 0, 0, 'No alert, no SPI, airborne'), (1, 0, 1, 'No alert, no SPI, on the ground'),
    (1, 0, 2, 'Alert, no SPI, airborne'), (1, 0, 3, 'Alert, no SPI, on the ground'),
    (1, 0, 4, 'Alert, SPI'), (1, 0, 5, 'No alert, SPI'), (1, 0, 6, 'Reserved'), (1, 0, 7, 'Not assigned'),
    (2, 0, 0, 'Level 1'), (2, 0, 1, 'Reserved 1'), (2, 0, 2, 'Reserved 2'), (2, 0, 3, 'Reserved 3'),
    (2, 0, 4, 'Level 2+, on the ground'), (2, 0, 5, 'Level 2+, airborne'),
    (2, 0, 6, 'Level 2+, on the ground or airborne'), (2, 0, 7, 'DR not 0 or FS 2 to 5'),
    (4, 0, 0, 'No condition'), (4, 0, 1, 'Permanent alert'), (4, 0, 2, 'Temporary alert'), (4, 0, 3, 'SPI'),
    (5, 0, 0, 'Airborne'), (5, 0, 1, 'On the ground');
INSERT INTO CodeDescriptiveValues (codingId, Version, code, string)
    SELECT 3, 0, c, chr(64 + c) FROM generate_series(1, 26) AS c
    UNION ALL SELECT 3, 0, 32, ' '
    UNION ALL SELECT 3, 0, c, chr(c) FROM generate_series(48, 57) AS c;

-- The fields of each mask. Format: DEC (raw x LSB to Precision decimals), HEX, ALT (altitude code),
-- ID (identity code), LAT / LON (CPR position); CodingID set: the descriptive value of the code.
CREATE TABLE binMaskFields (
    FieldID serial PRIMARY KEY,
    maskId int NOT NULL REFERENCES binMask (maskId),
    FieldName varchar(30) NOT NULL,
    Unit varchar(10) NOT NULL DEFAULT '',
    StartBit int NOT NULL,
    MaxBits int NOT NULL,
    Format varchar(10) NOT NULL DEFAULT 'DEC',
    LSB float8 NOT NULL DEFAULT 1,
    Note varchar(100) NOT NULL DEFAULT '',
    Low float8,
    High float8,
    Precision int NOT NULL DEFAULT 0,
    CodingID int,
    Editable int NOT NULL DEFAULT 1,
    Visible int NOT NULL DEFAULT 1,
    IncludeInvalid int NOT NULL DEFAULT 0
);
INSERT INTO binMaskFields (maskId, FieldName, StartBit, MaxBits, Note)
    SELECT maskId, CASE WHEN type < 32 THEN 'DF' ELSE 'UF' END, 1, 5, 'Format number' FROM binMask WHERE type < 64;
INSERT INTO binMaskFields (maskId, FieldName, StartBit, MaxBits, Format, Note)
    SELECT maskId, CASE WHEN type IN (11, 17, 18) THEN 'PI' ELSE 'AP' END, length - 23, 24, 'HEX', 'Parity' FROM binMask WHERE type < 64;
INSERT INTO binMaskFields (maskId, FieldName, StartBit, MaxBits, CodingID, Note)
    SELECT maskId, 'FS', 6, 3, 1, 'Flight status' FROM binMask WHERE maskId IN (2, 3, 11, 12, 13, 14)
    UNION ALL SELECT maskId, 'DR', 9, 5, NULL, 'Downlink request' FROM binMask WHERE maskId IN (2, 3, 11, 12, 13, 14)
    UNION ALL SELECT maskId, 'UM', 14, 6, NULL, 'Utility message' FROM binMask WHERE maskId IN (2, 3, 11, 12, 13, 14)
    UNION ALL SELECT maskId, 'CA', 6, 3, 2, 'Capability' FROM binMask WHERE maskId IN (5, 6, 7, 8, 9)
    UNION ALL SELECT maskId, 'TC', 33, 5, NULL, 'Type code' FROM binMask WHERE maskId IN (7, 8, 9)
    UNION ALL SELECT maskId, 'SS', 38, 2, 4, 'Surveillance status' FROM binMask WHERE maskId = 8
    UNION ALL SELECT maskId, 'VS', 6, 1, 5, 'Vertical status' FROM binMask WHERE maskId IN (1, 4)
    UNION ALL SELECT maskId, 'SL', 9, 3, NULL, 'Sensitivity level' FROM binMask WHERE maskId IN (1, 4)
    UNION ALL SELECT maskId, 'RI', 14, 4, NULL, 'Reply information' FROM binMask WHERE maskId IN (1, 4)
    UNION ALL SELECT maskId, 'RL', 9, 1, NULL, 'Reply length' FROM binMask WHERE maskId IN (15, 19, 20)
    UNION ALL SELECT maskId, 'AQ', 14, 1, NULL, 'Acquisition' FROM binMask WHERE maskId IN (15, 19, 20)
    UNION ALL SELECT maskId, 'PC', 6, 3, NULL, 'Protocol' FROM binMask WHERE maskId IN (16, 17, 21)
    UNION ALL SELECT maskId, 'RR', 9, 5, NULL, 'Reply request' FROM binMask WHERE maskId IN (16, 17, 21)
    UNION ALL SELECT maskId, 'DI', 14, 3, NULL, 'Designator' FROM binMask WHERE maskId IN (16, 17, 21);
INSERT INTO binMaskFields (maskId, FieldName, StartBit, MaxBits, Format, Unit, Note)
    SELECT maskId, 'AC', 20, 13, 'ALT', 'ft', 'Altitude code' FROM binMask WHERE maskId IN (1, 2, 4, 11, 13, 14)
    UNION ALL SELECT maskId, 'ID', 20, 13, 'ID', '', 'Identity code' FROM binMask WHERE maskId IN (3, 12)
    UNION ALL SELECT maskId, 'AA', 9, 24, 'HEX', '', 'Address announced' FROM binMask WHERE maskId IN (5, 6, 7, 8, 9, 10)
    UNION ALL SELECT maskId, 'BDS', 33, 8, 'HEX', '', 'Register' FROM binMask WHERE maskId IN (13, 14)
    UNION ALL SELECT maskId, 'UDS', 33, 8, 'HEX', '', 'Uplink data selector' FROM binMask WHERE maskId IN (19, 20)
    UNION ALL SELECT maskId, 'C' || i, 41 + 6 * (i - 1), 6, 'DEC', '', 'Character' FROM binMask, generate_series(1, 8) AS i WHERE maskId IN (7, 14);
UPDATE binMaskFields SET CodingID = 3 WHERE FieldName LIKE 'C_' AND MaxBits = 6;
INSERT INTO binMaskFields (maskId, FieldName, Unit, StartBit, MaxBits, Format, LSB, Low, High, Precision, IncludeInvalid, Note) VALUES
    (1, 'CC', '', 7, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Cross-link capability'),
    (4, 'MV', '', 33, 56, 'HEX', 1, NULL, NULL, 0, 0, 'ACAS message'),
    (6, 'ME', '', 33, 56, 'HEX', 1, NULL, NULL, 0, 0, 'Extended squitter message'),
    (7, 'CAT', '', 38, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Emitter category'),
    (8, 'SAF', '', 40, 1, 'DEC', 1, NULL, NULL, 0, 0, 'NIC supplement B'),
    (8, 'ALT', 'ft', 41, 12, 'ALT', 1, NULL, NULL, 0, 0, 'Barometric altitude'),
    (8, 'T', '', 53, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Time'),
    (8, 'F', '', 54, 1, 'DEC', 1, NULL, NULL, 0, 0, 'CPR format, 1 odd'),
    (8, 'LAT', 'deg', 55, 17, 'LAT', 1, NULL, NULL, 5, 0, 'CPR latitude'),
    (8, 'LON', 'deg', 72, 17, 'LON', 1, NULL, NULL, 5, 0, 'CPR longitude'),
    (9, 'ST', '', 38, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Subtype'),
    (9, 'IC', '', 41, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Intent change'),
    (9, 'NUC', '', 43, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Velocity uncertainty'),
    (9, 'DEW', '', 46, 1, 'DEC', 1, NULL, NULL, 0, 0, 'East-west direction, 1 west'),
    (9, 'VEW', 'kt', 47, 10, 'DEC', 1, 0, 1000, 0, 1, 'East-west velocity + 1'),
    (9, 'DNS', '', 57, 1, 'DEC', 1, NULL, NULL, 0, 0, 'North-south direction, 1 south'),
    (9, 'VNS', 'kt', 58, 10, 'DEC', 1, 0, 1000, 0, 1, 'North-south velocity + 1'),
    (9, 'SVR', '', 69, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Vertical rate sign, 1 down'),
    (9, 'VR', 'ft/min', 70, 9, 'DEC', 64, NULL, NULL, 0, 0, 'Vertical rate + 64'),
    (9, 'DIF', 'ft', 82, 7, 'DEC', 25, NULL, NULL, 0, 0, 'Difference from barometric altitude + 25'),
    (10, 'CF', '', 6, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Control field'),
    (10, 'ME', '', 33, 56, 'HEX', 1, NULL, NULL, 0, 0, 'Extended squitter message'),
    (11, 'MB', '', 33, 56, 'HEX', 1, NULL, NULL, 0, 0, 'Comm-B message'),
    (12, 'MB', '', 33, 56, 'HEX', 1, NULL, NULL, 0, 0, 'Comm-B message'),
    (13, 'CONT', '', 41, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Continuation'),
    (13, 'OVC', '', 47, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Overlay command capability'),
    (13, 'ACAS', '', 48, 1, 'DEC', 1, NULL, NULL, 0, 0, 'ACAS operating'),
    (13, 'SUBNET', '', 49, 7, 'DEC', 1, NULL, NULL, 0, 0, 'Mode S subnetwork version'),
    (15, 'DS', '', 15, 8, 'HEX', 1, NULL, NULL, 0, 0, 'Data selector'),
    (16, 'SD', '', 17, 16, 'HEX', 1, NULL, NULL, 0, 0, 'Special designator'),
    (17, 'SD', '', 17, 16, 'HEX', 1, NULL, NULL, 0, 0, 'Special designator'),
    (18, 'PR', '', 6, 4, 'DEC', 1, NULL, NULL, 0, 0, 'Probability of reply'),
    (18, 'IC', '', 10, 4, 'DEC', 1, NULL, NULL, 0, 0, 'Interrogator code'),
    (18, 'CL', '', 14, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Code label'),
    (19, 'ARA', '', 41, 14, 'HEX', 1, NULL, NULL, 0, 0, 'Active resolution advisories'),
    (19, 'RAC', '', 55, 4, 'HEX', 1, NULL, NULL, 0, 0, 'RA complements'),
    (19, 'RAT', '', 59, 1, 'DEC', 1, NULL, NULL, 0, 0, 'RA terminated'),
    (19, 'MTE', '', 60, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Multiple threat encounter'),
    (19, 'TID', '', 63, 26, 'HEX', 1, NULL, NULL, 0, 0, 'Threat identity'),
    (20, 'MTB', '', 42, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Multiple threat bit'),
    (20, 'CVC', '', 43, 2, 'DEC', 1, NULL, NULL, 0, 0, 'Cancel vertical resolution advisory complement'),
    (20, 'VRC', '', 45, 2, 'DEC', 1, NULL, NULL, 0, 0, 'Vertical resolution advisory complement'),
    (20, 'CHC', '', 47, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Cancel horizontal resolution advisory complement'),
    (20, 'HMD', '', 50, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Horizontal resolution advisory complement'),
    (20, 'HSB', '', 55, 5, 'DEC', 1, NULL, NULL, 0, 0, 'Horizontal sense bits'),
    (20, 'VSB', '', 61, 4, 'DEC', 1, NULL, NULL, 0, 0, 'Vertical sense bits'),
    (20, 'MID', '', 65, 24, 'HEX', 1, NULL, NULL, 0, 0, 'Mode S address of the interrogator'),
    (21, 'SD', '', 17, 16, 'HEX', 1, NULL, NULL, 0, 0, 'Special designator'),
    (21, 'MA', '', 33, 56, 'HEX', 1, NULL, NULL, 0, 0, 'Comm-A message'),
    (22, 'PTC', '', 1, 5, 'DEC', 1, NULL, NULL, 0, 0, 'Payload type code'),
    (22, 'AQ', '', 6, 3, 'DEC', 1, NULL, NULL, 0, 0, 'Address qualifier'),
    (22, 'ADDR', '', 9, 24, 'HEX', 1, NULL, NULL, 0, 0, 'Address'),
    (22, 'LAT', 'deg', 33, 23, 'DEC', 360.0 / 16777216, 0, 90, 5, 1, 'Latitude'),
    (22, 'LON', 'deg', 56, 24, 'DEC', 360.0 / 16777216, NULL, NULL, 5, 0, 'Longitude, east of 0'),
    (22, 'ALTT', '', 80, 1, 'DEC', 1, NULL, NULL, 0, 0, 'Altitude type, 1 geometric'),
    (22, 'ALT', 'ft', 81, 12, 'DEC', 25, NULL, NULL, 0, 0, 'Altitude in 25 ft steps'),
    (22, 'NIC', '', 93, 4, 'DEC', 1, NULL, NULL, 0, 0, 'Navigation integrity category');

-- The most specific mask of a frame: most mask bits, then downlink before uplink, then lowest maskId;
-- among the masks of one direction (uplinkOnly 0 or 1), or of the XPDR filter groups (xpdrOnly 1).
CREATE FUNCTION maskIdOf(frame bytea, uplinkOnly int DEFAULT NULL, xpdrOnly int DEFAULT 0) RETURNS int LANGUAGE sql STABLE AS $$
    SELECT m.maskId
    FROM binMask m JOIN bin_frameTypes t ON t.typeId = m.type JOIN filterGroups g ON g.GroupId = m.filterGroup
    WHERE octet_length(m.mask) = octet_length(frame)
      AND bin2bits(frame) & bin2bits(m.mask) = bin2bits(m.pattern)
      AND (uplinkOnly IS NULL OR t.uplink = uplinkOnly)
      AND (xpdrOnly = 0 OR g.IsXPDR = 1)
    ORDER BY bit_count(m.mask) DESC, t.uplink, m.maskId
    LIMIT 1
$$;

CREATE FUNCTION sp_getMaskID(frame bytea) RETURNS TABLE (maskId int, MaskName varchar) LANGUAGE sql STABLE AS $$
    SELECT m.maskId, m.MaskName FROM binMask m WHERE m.maskId = maskIdOf(frame)
$$;

-- DF_UF: 0 a downlink frame, 1 an uplink frame.
CREATE FUNCTION sp_getFrameDescription(rawFrame bytea, DF_UF int) RETURNS TABLE (maskId int, MaskName varchar, description varchar) LANGUAGE sql STABLE AS $$
    SELECT m.maskId, m.MaskName, m.description FROM binMask m WHERE m.maskId = maskIdOf(rawFrame, DF_UF)
$$;

CREATE FUNCTION getDescriptiveValues(codingId int, version int) RETURNS TABLE (code int, string varchar) LANGUAGE sql STABLE AS $$
    SELECT v.code, v.string FROM CodeDescriptiveValues v
    WHERE v.codingId = getDescriptiveValues.codingId AND v.Version = getDescriptiveValues.version
    ORDER BY v.code
$$;

-- Trap (keep received frames of the mask) and highlight (show them in colour hilite).
CREATE VIEW viewMasksTrapped AS
    SELECT maskId, MaskName, filterGroup FROM binMask WHERE trap = 1 ORDER BY maskId;

CREATE VIEW viewMasksHilited AS
    SELECT maskId, MaskName, filterGroup, hilite FROM binMask WHERE hilite <> 0 ORDER BY maskId;

CREATE VIEW viewFilterGroups AS
    SELECT GroupId, Name, IsFFS, IsXPDR, Active FROM filterGroups ORDER BY GroupId;

CREATE FUNCTION trap_view_function(groupId int) RETURNS TABLE (maskId int, MaskName varchar, trap int) LANGUAGE sql STABLE AS $$
    SELECT m.maskId, m.MaskName, m.trap FROM binMask m WHERE m.filterGroup = groupId ORDER BY m.maskId
$$;

CREATE FUNCTION hilite_view_function(groupId int) RETURNS TABLE (maskId int, MaskName varchar, hilite int) LANGUAGE sql STABLE AS $$
    SELECT m.maskId, m.MaskName, m.hilite FROM binMask m WHERE m.filterGroup = groupId ORDER BY m.maskId
$$;

CREATE FUNCTION allTraps(trap int) RETURNS void LANGUAGE sql AS $$
    UPDATE binMask SET trap = allTraps.trap
$$;

CREATE FUNCTION allHilites(hilite int) RETURNS void LANGUAGE sql AS $$
    UPDATE binMask SET hilite = allHilites.hilite
$$;

CREATE FUNCTION sp_SetMaskTrap(pTrap int, pMaskID int) RETURNS void LANGUAGE sql AS $$
    UPDATE binMask SET trap = pTrap WHERE maskId = pMaskID
$$;

CREATE FUNCTION sp_SetMaskHiLite(pHiLite int, pMaskID int) RETURNS void LANGUAGE sql AS $$
    UPDATE binMask SET hilite = pHiLite WHERE maskId = pMaskID
$$;

-- The receiver's filter: with maskOn a frame is kept only when frame AND filterMask equals
-- filterPattern AND filterMask (patternOn) or zero (patternOn off).
CREATE TABLE receiverFilter (
    maskOn int NOT NULL,
    filterMask bytea,
    patternOn int NOT NULL,
    filterPattern bytea
);
INSERT INTO receiverFilter (maskOn, filterMask, patternOn, filterPattern) VALUES (0, NULL, 0, NULL);

CREATE FUNCTION sp_SetMaskPattern(mask bytea, maskOnOff int, pattern bytea, patternOnOff int) RETURNS void LANGUAGE sql AS $$
    UPDATE receiverFilter SET maskOn = maskOnOff, filterMask = mask, patternOn = patternOnOff, filterPattern = pattern
$$;

-- Received Mode S frames: an AddRcvdSquitter record is byte 0 the antenna, then the 7- or 14-byte frame.
CREATE FUNCTION nowMs() RETURNS bigint LANGUAGE sql VOLATILE AS $$
    SELECT (extract(epoch FROM clock_timestamp()) * 1000)::bigint
$$;

CREATE FUNCTION sessionInt(name text) RETURNS int LANGUAGE sql STABLE AS $$
    SELECT intValue FROM sessionVariables WHERE varName = name
$$;

-- The first n bytes of b, zero-padded, as bits.
CREATE FUNCTION fitBits(b bytea, n int) RETURNS varbit LANGUAGE sql IMMUTABLE AS $$
    SELECT bin2bits(substring(b || decode(repeat('00', n), 'hex') FROM 1 FOR n))
$$;

CREATE TABLE RcvdSquitters (
    SquitterID serial PRIMARY KEY,
    ms bigint NOT NULL,
    antenna int NOT NULL,
    data bytea NOT NULL,
    format int NOT NULL,
    typeId int NOT NULL,
    maskId int NOT NULL,
    AA int NOT NULL
);

-- The last frame that getUpdRecords has shown.
CREATE TABLE receiverShown (lastId int NOT NULL);
INSERT INTO receiverShown (lastId) VALUES (0);

CREATE FUNCTION sp_appendToRcvdSquitters(msgData bytea) RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    frame bytea := substring(msgData FROM 2);
    m binMask%ROWTYPE;
    f receiverFilter%ROWTYPE;
    n int;
BEGIN
    SELECT * INTO m FROM binMask WHERE maskId = maskIdOf(frame);
    SELECT * INTO f FROM receiverFilter;
    n := octet_length(f.filterMask);
    IF m.maskId IS NULL OR m.trap <> 1 OR (f.maskOn = 1 AND fitBits(frame, n) & fitBits(f.filterMask, n)
            <> CASE WHEN f.patternOn = 1 THEN fitBits(f.filterPattern, n) ELSE ~fitBits(f.filterMask, n) END & fitBits(f.filterMask, n)) THEN
        RETURN;
    END IF;
    INSERT INTO RcvdSquitters (ms, antenna, data, format, typeId, maskId, AA)
    VALUES (nowMs(), get_byte(msgData, 0), frame, bitsValue(frame, 1, 5), m.type, m.maskId,
            CASE WHEN m.type IN (11, 17, 18) THEN bitsValue(frame, 9, 24) ELSE bitsValue(frame, octet_length(frame) * 8 - 23, 24) END);
END
$$;

-- An address as the listings show it: in hexadecimal when msaddresshexformat is 1.
CREATE FUNCTION formatAA(aa int) RETURNS text LANGUAGE sql STABLE AS $$
    SELECT CASE WHEN sessionInt('msaddresshexformat') = 1 THEN upper(lpad(to_hex(aa), 6, '0')) ELSE aa::text END
$$;

-- The nine-column listing: AA in hex when msaddresshexformat is 1, TimeStamp in ms relative to the
-- first kept frame when relativeTime is 1, BackForeColor the mask's highlight, Size in bits.
CREATE VIEW rcvdListing AS
    SELECT r.SquitterID, t.typeName AS TypeName, m.MaskName,
           formatAA(r.AA) AS AA,
           r.antenna AS Antenna, upper(encode(r.data, 'hex')) AS Data,
           r.ms - CASE WHEN sessionInt('relativeTime') = 1 THEN (SELECT min(ms) FROM RcvdSquitters) ELSE 0 END AS TimeStamp,
           m.hilite AS BackForeColor, octet_length(r.data) * 8 AS Size, r.ms
    FROM RcvdSquitters r JOIN binMask m ON m.maskId = r.maskId JOIN bin_frameTypes t ON t.typeId = r.typeId;

-- The latest frame of each address and mask, newest first.
CREATE VIEW lastReceivedStr AS
    SELECT SquitterID, TypeName, MaskName, AA, Antenna, Data, TimeStamp, BackForeColor, Size
    FROM rcvdListing
    WHERE SquitterID IN (SELECT max(SquitterID) FROM RcvdSquitters GROUP BY AA, maskId)
    ORDER BY SquitterID DESC;

-- The frames since the last getUpdRecords.
CREATE VIEW receiverUpd_view AS
    SELECT SquitterID, TypeName, MaskName, AA, Antenna, Data, TimeStamp, BackForeColor, Size
    FROM rcvdListing
    WHERE SquitterID > (SELECT lastId FROM receiverShown)
    ORDER BY SquitterID;

CREATE FUNCTION getUpdRecords() RETURNS SETOF receiverUpd_view LANGUAGE plpgsql AS $$
DECLARE
    upto int := (SELECT max(SquitterID) FROM RcvdSquitters);
BEGIN
    RETURN QUERY SELECT * FROM receiverUpd_view v WHERE v.SquitterID <= upto;
    UPDATE receiverShown SET lastId = upto WHERE upto IS NOT NULL;
END
$$;

CREATE FUNCTION getLastRcvdFrames(cnt int, relative int, "asc" int)
    RETURNS SETOF receiverUpd_view LANGUAGE sql STABLE AS $$
    WITH lastFrames AS (SELECT * FROM rcvdListing ORDER BY SquitterID DESC LIMIT cnt)
    SELECT l.SquitterID, l.TypeName, l.MaskName, l.AA, l.Antenna, l.Data,
           l.ms - CASE WHEN relative = 1 THEN (SELECT min(ms) FROM lastFrames) ELSE 0 END, l.BackForeColor, l.Size
    FROM lastFrames l
    ORDER BY CASE WHEN "asc" = 1 THEN l.SquitterID ELSE -l.SquitterID END
$$;

-- The latest frame of each reply format (DF0, 4, 5, 16, 20, 21), newest first.
CREATE FUNCTION getLastRcvdReply()
    RETURNS SETOF receiverUpd_view LANGUAGE sql STABLE AS $$
    SELECT SquitterID, TypeName, MaskName, AA, Antenna, Data, TimeStamp, BackForeColor, Size
    FROM rcvdListing
    WHERE SquitterID IN (SELECT max(SquitterID) FROM RcvdSquitters WHERE format IN (0, 4, 5, 16, 20, 21) GROUP BY format)
    ORDER BY SquitterID DESC
$$;

CREATE VIEW HwExecParsedFrames AS
    SELECT r.SquitterID, r.ms, r.antenna, upper(encode(r.data, 'hex')) AS data, r.maskId, m.MaskName, r.AA
    FROM RcvdSquitters r JOIN binMask m ON m.maskId = r.maskId;

-- Received UAT messages.
CREATE TABLE UAT_receiver (
    msgId serial PRIMARY KEY,
    ms bigint NOT NULL,
    data bytea NOT NULL,
    maskId int
);

CREATE FUNCTION sp_appendToUAT_receiver(msgData bytea) RETURNS void LANGUAGE sql AS $$
    INSERT INTO UAT_receiver (ms, data, maskId) VALUES (nowMs(), msgData, maskIdOf(msgData))
$$;

-- Logs and counts over the received frames.
CREATE VIEW rcvdFrames AS
    SELECT SquitterID, maskId AS MaskId, typeId AS TypeId, AA, antenna AS Antenna, upper(encode(data, 'hex')) AS Data, ms AS timeStamp
    FROM RcvdSquitters;

-- The first frame of each type within the last t ms.
CREATE FUNCTION getFirstOfType(t int) RETURNS SETOF rcvdFrames LANGUAGE sql STABLE AS $$
    SELECT * FROM rcvdFrames f
    WHERE f.SquitterID IN (SELECT min(SquitterID) FROM RcvdSquitters WHERE ms >= nowMs() - t GROUP BY typeId)
    ORDER BY f.SquitterID
$$;

-- The first frame of mask m within the last t ms.
CREATE FUNCTION getFirstOfTypeProc(t int, m int) RETURNS SETOF rcvdFrames LANGUAGE sql STABLE AS $$
    SELECT * FROM rcvdFrames f WHERE f.MaskId = m AND f.timeStamp >= nowMs() - t ORDER BY f.SquitterID LIMIT 1
$$;

-- The frame after id of mask m.
CREATE FUNCTION getOneAtATimeProc(id int, m int) RETURNS SETOF rcvdFrames LANGUAGE sql STABLE AS $$
    SELECT * FROM rcvdFrames f WHERE f.MaskId = m AND f.SquitterID > id ORDER BY f.SquitterID LIMIT 1
$$;

-- Frames per mask within the last t ms.
CREATE FUNCTION SquitterCountByType_Fenmenia(t bigint) RETURNS TABLE (TypeId int, MaskId int, MaskName varchar, cnt int) LANGUAGE sql STABLE AS $$
    SELECT r.typeId, r.maskId, m.MaskName, count(*)::int
    FROM RcvdSquitters r JOIN binMask m ON m.maskId = r.maskId
    WHERE r.ms >= nowMs() - t
    GROUP BY r.typeId, r.maskId, m.MaskName
    ORDER BY r.maskId
$$;

-- The last cnt frames, of every format (squittersOnly 0) or of DF11, 17 and 18 only (1).
CREATE FUNCTION retrieveDfUfMsgsParsed(cnt int, squittersOnly int) RETURNS SETOF rcvdFrames LANGUAGE sql STABLE AS $$
    SELECT * FROM rcvdFrames f WHERE squittersOnly = 0 OR f.TypeId IN (11, 17, 18) ORDER BY f.SquitterID DESC LIMIT cnt
$$;

-- The frames of the last t ms, newest first.
CREATE FUNCTION retrieveLastDfUFMsgsbyTime(t bigint) RETURNS SETOF rcvdFrames LANGUAGE sql STABLE AS $$
    SELECT * FROM rcvdFrames f WHERE f.timeStamp >= nowMs() - t ORDER BY f.SquitterID DESC
$$;

CREATE FUNCTION countByFrameType() RETURNS TABLE (typeId int, typeName varchar, cnt int) LANGUAGE sql STABLE AS $$
    SELECT r.typeId, t.typeName, count(*)::int
    FROM RcvdSquitters r JOIN bin_frameTypes t ON t.typeId = r.typeId
    GROUP BY r.typeId, t.typeName
    ORDER BY r.typeId
$$;

CREATE FUNCTION util_GetCountByType() RETURNS int LANGUAGE sql STABLE AS $$
    SELECT count(DISTINCT typeId)::int FROM RcvdSquitters
$$;

CREATE TABLE UfDfExportLog (
    SquitterID int PRIMARY KEY,
    ms bigint NOT NULL,
    antenna int NOT NULL,
    data bytea NOT NULL,
    maskId int NOT NULL,
    AA int NOT NULL
);

-- Copies the frames after rawIdx into the export log; the last id copied, rawIdx when none.
CREATE FUNCTION populateUfDfExportLog(rawIdx int) RETURNS int LANGUAGE sql AS $$
    INSERT INTO UfDfExportLog (SquitterID, ms, antenna, data, maskId, AA)
        SELECT SquitterID, ms, antenna, data, maskId, AA FROM RcvdSquitters WHERE SquitterID > rawIdx
        ON CONFLICT (SquitterID) DO NOTHING;
    SELECT coalesce(max(SquitterID), rawIdx) FROM RcvdSquitters WHERE SquitterID > rawIdx;
$$;

-- The Mode S frames after lastIdUfDf and the UAT messages after lastIdUat, in time order.
CREATE FUNCTION retrieveUfDfReport(lastIdUfDf int, lastIdUat int)
    RETURNS TABLE (source text, id int, ms bigint, data text, maskId int, MaskName varchar) LANGUAGE sql STABLE AS $$
    SELECT * FROM (
        SELECT 'UFDF', r.SquitterID, r.ms, upper(encode(r.data, 'hex')), r.maskId, m.MaskName
        FROM RcvdSquitters r JOIN binMask m ON m.maskId = r.maskId WHERE r.SquitterID > lastIdUfDf
        UNION ALL
        SELECT 'UAT', u.msgId, u.ms, upper(encode(u.data, 'hex')), u.maskId, m.MaskName
        FROM UAT_receiver u LEFT JOIN binMask m ON m.maskId = u.maskId WHERE u.msgId > lastIdUat
    ) AS report (source, id, ms, data, maskId, MaskName)
    ORDER BY 3, 1, 2
$$;

-- Empties the receive tables (Mode S, UAT, ATE lines) and their shown marks.
CREATE FUNCTION sp_CleanReceiverTables() RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    TRUNCATE RcvdSquitters, UAT_receiver, ATE_rcvd;
    UPDATE receiverShown SET lastId = 0;
    UPDATE ateShown SET lastId = 0;
END
$$;

-- Annex 10 codings. The 13-bit AC and ID fields hold C1 A1 C2 A2 C4 A4 M/X B1 Q/D1 B2 D2 B4 D4 (bit 12 first);
-- the 12-bit pulse order is A1 A2 A4 B1 B2 B4 C1 C2 C4 D1 D2 D4.
CREATE FUNCTION bitOf(v int, n int) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT (v >> n) & 1
$$;

-- Bit fromBit of v, moved to bit toBit.
CREATE FUNCTION movedBit(v int, fromBit int, toBit int) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT ((v >> fromBit) & 1) << toBit
$$;

-- Gillham code of an altitude in feet, from its 100-ft count n (-1200 ft is 0): the 500-ft Gray code
-- D2 D4 A1 A2 A4 B1 B2 B4 and the 100-ft code C1 C2 C4, reflected in odd 500-ft bands.
CREATE FUNCTION gillhamCode(feet int, OUT fiveHundreds int, OUT c int) LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    n int := round(feet / 100.0)::int + 12;
    hundreds int := n % 5 + 1;
BEGIN
    IF n < 0 OR n > 1279 THEN
        RETURN;
    END IF;
    fiveHundreds := (n / 5) # ((n / 5) >> 1);
    IF (n / 5) % 2 = 1 THEN
        hundreds := 6 - hundreds;
    END IF;
    c := (ARRAY[1, 3, 2, 6, 4])[hundreds];
END
$$;

CREATE FUNCTION decodeAltitude_UI(code int) RETURNS text LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    gray int;
    fiveHundreds int;
    hundreds int;
BEGIN
    IF bitOf(code, 6) = 1 THEN
        RETURN '';
    END IF;
    IF bitOf(code, 4) = 1 THEN
        RETURN ((((code & 8064) >> 2) + ((code & 32) >> 1) + (code & 15)) * 25 - 1000)::text;
    END IF;
    gray := movedBit(code, 2, 7) + movedBit(code, 0, 6) + movedBit(code, 11, 5) + movedBit(code, 9, 4)
          + movedBit(code, 7, 3) + movedBit(code, 5, 2) + movedBit(code, 3, 1) + movedBit(code, 1, 0);
    fiveHundreds := gray # (gray >> 1);
    fiveHundreds := fiveHundreds # (fiveHundreds >> 2);
    fiveHundreds := fiveHundreds # (fiveHundreds >> 4);
    hundreds := array_position(ARRAY[1, 3, 2, 6, 4], movedBit(code, 12, 2) + movedBit(code, 10, 1) + movedBit(code, 8, 0));
    IF hundreds IS NULL THEN
        RETURN '';
    END IF;
    IF fiveHundreds % 2 = 1 THEN
        hundreds := 6 - hundreds;
    END IF;
    RETURN ((fiveHundreds * 5 + hundreds - 13) * 100)::text;
END
$$;

-- The 13-bit AC field: 25-ft coding (state 1) or Gillham (state 0); 0 when out of range.
CREATE FUNCTION encodeAltitude(feet int, state int) RETURNS int LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    n int;
    g record;
BEGIN
    IF state = 1 THEN
        n := round((feet + 1000) / 25.0)::int;
        IF n < 0 OR n > 2047 THEN
            RETURN 0;
        END IF;
        RETURN ((n & 2016) << 2) + ((n & 16) << 1) + (n & 15) + 16;
    END IF;
    g := gillhamCode(feet);
    IF g.c IS NULL THEN
        RETURN 0;
    END IF;
    RETURN movedBit(g.c, 2, 12) + movedBit(g.fiveHundreds, 5, 11) + movedBit(g.c, 1, 10) + movedBit(g.fiveHundreds, 4, 9)
         + movedBit(g.c, 0, 8) + movedBit(g.fiveHundreds, 3, 7) + movedBit(g.fiveHundreds, 2, 5) + movedBit(g.fiveHundreds, 1, 3)
         + movedBit(g.fiveHundreds, 7, 2) + movedBit(g.fiveHundreds, 0, 1) + movedBit(g.fiveHundreds, 6, 0);
END
$$;

-- The Mode C reply code: the Gillham altitude in pulse order; 0 when out of range.
CREATE FUNCTION encodeACode(feet int) RETURNS int LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    g record := gillhamCode(feet);
BEGIN
    IF g.c IS NULL THEN
        RETURN 0;
    END IF;
    RETURN ((g.fiveHundreds & 63) << 6) + (g.c << 3) + movedBit(g.fiveHundreds, 7, 1) + movedBit(g.fiveHundreds, 6, 0);
END
$$;

-- Sign bit over |value| / lsb + 1 (0 = no information), capped at the top: 7 bits for lsb 25, else 9 bits.
CREATE FUNCTION encodeVerticalRate(value int, lsb int) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN value < 0 THEN 1 << bits ELSE 0 END + least(round(abs(value)::numeric / lsb)::int + 1, (1 << bits) - 1)
    FROM (SELECT CASE WHEN lsb = 25 THEN 7 ELSE 9 END AS bits) AS field
$$;

-- Where each pulse (A1 A2 A4 B1 B2 B4 C1 C2 C4 D1 D2 D4) stands: in the 13-bit ID field, or in pulse order.
CREATE FUNCTION identBits(nbits int) RETURNS int[] LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN nbits = 13 THEN ARRAY[11, 9, 7, 5, 3, 1, 12, 10, 8, 4, 2, 0] ELSE ARRAY[11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0] END
$$;

-- The identity code as four octal digits: nbits 13 the ID field, 12 the pulse order.
CREATE FUNCTION decodeIdent4096(value int, nbits int) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT string_agg((movedBit(value, pos[d * 3 + 1], 0) + movedBit(value, pos[d * 3 + 2], 1) + movedBit(value, pos[d * 3 + 3], 2))::text, '' ORDER BY d)
    FROM (SELECT identBits(nbits) AS pos) AS layout, generate_series(0, 3) AS d
$$;

-- The inverse of decodeIdent4096, from the last four octal digits.
CREATE FUNCTION encodeIdent4096(octal text, bitCnt int) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT sum(movedBit(substr(right(octal, 4), d + 1, 1)::int, b, pos[d * 3 + b + 1]))::int
    FROM (SELECT identBits(bitCnt) AS pos) AS layout, generate_series(0, 3) AS d, generate_series(0, 2) AS b
$$;

-- CPR position (airborne, 17 bits). NL: the number of longitude zones at a latitude.
CREATE FUNCTION cprNL(lat float8) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN lat = 0 THEN 59 WHEN abs(lat) = 87 THEN 2 WHEN abs(lat) > 87 THEN 1
                ELSE floor(2 * pi() / acos(1 - (1 - cos(pi() / 30)) / cos(pi() / 180 * abs(lat)) ^ 2))::int END
$$;

CREATE FUNCTION cprMod(x float8, y float8) RETURNS float8 LANGUAGE sql IMMUTABLE AS $$
    SELECT x - y * floor(x / y)
$$;

-- Global decode of an even/odd pair: this frame (format thisF) decides; no position when the two
-- latitudes fall in different longitude zone counts.
CREATE FUNCTION cprGlobal(thisF int, thisLat bigint, thisLon bigint, otherLat bigint, otherLon bigint, OUT lat float8, OUT lon float8)
    LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    yz0 float8 := CASE WHEN thisF = 0 THEN thisLat ELSE otherLat END / 131072.0;
    yz1 float8 := CASE WHEN thisF = 0 THEN otherLat ELSE thisLat END / 131072.0;
    xz0 float8 := CASE WHEN thisF = 0 THEN thisLon ELSE otherLon END / 131072.0;
    xz1 float8 := CASE WHEN thisF = 0 THEN otherLon ELSE thisLon END / 131072.0;
    j float8 := floor(59 * yz0 - 60 * yz1 + 0.5);
    rlat0 float8 := 6 * (cprMod(j, 60) + yz0);
    rlat1 float8 := 360 / 59.0 * (cprMod(j, 59) + yz1);
    nl int;
BEGIN
    rlat0 := CASE WHEN rlat0 >= 270 THEN rlat0 - 360 ELSE rlat0 END;
    rlat1 := CASE WHEN rlat1 >= 270 THEN rlat1 - 360 ELSE rlat1 END;
    IF cprNL(rlat0) <> cprNL(rlat1) THEN
        RETURN;
    END IF;
    lat := CASE WHEN thisF = 0 THEN rlat0 ELSE rlat1 END;
    nl := cprNL(lat);
    lon := 360.0 / greatest(nl - thisF, 1)
         * (cprMod(floor(xz0 * (nl - 1) - xz1 * nl + 0.5), greatest(nl - thisF, 1)) + CASE WHEN thisF = 0 THEN xz0 ELSE xz1 END);
    lon := CASE WHEN lon >= 180 THEN lon - 360 ELSE lon END;
END
$$;

-- The CPR values of a position in format f.
CREATE FUNCTION cprEncode(lat float8, lon float8, f int, OUT yz bigint, OUT xz bigint) LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
    dlat float8 := 360.0 / (60 - f);
    dlon float8;
BEGIN
    yz := floor(131072 * cprMod(lat, dlat) / dlat + 0.5);
    dlon := 360.0 / greatest(cprNL(dlat * (yz / 131072.0 + floor(lat / dlat))) - f, 1);
    xz := floor(131072 * cprMod(lon, dlon) / dlon + 0.5)::bigint % 131072;
    yz := yz % 131072;
END
$$;

-- The fields of the frame last decoded: raw and decoded value as decoded, decodedValue as edited.
CREATE TABLE tempDecodedFields (
    fieldId int PRIMARY KEY,
    maskId int NOT NULL,
    fieldName varchar(30) NOT NULL,
    startBit int NOT NULL,
    rawValue bigint NOT NULL,
    originalValue text,
    decodedValue text,
    valueInvalid boolean NOT NULL,
    description text
);

-- The decoded fields as the callers lay them out: L17, and L15 (CodingID last, no Editable or Visible).
CREATE TYPE fieldsL17 AS (FieldID int, FieldName varchar, Value text, Unit varchar, StartBit int, MaxBits int, Format varchar, LSB float8,
    Note varchar, Low float8, High float8, Precision int, CodingID int, Editable int, Visible int, IncludeInvalid int, ValueInvalid boolean);
CREATE TYPE fieldsL15 AS (FieldID int, FieldName varchar, Value text, Unit varchar, StartBit int, MaxBits int, Format varchar, LSB float8,
    Note varchar, Low float8, High float8, Precision int, IncludeInvalid int, ValueInvalid boolean, CodingID int);

-- Decodes data with mask pMaskId into tempDecodedFields and returns its fields (layout L17). The position
-- fields come as latitude and longitude when the partner frame's CPR values (and format) are given.
CREATE FUNCTION decodeMaskFields(pMaskId int, data bytea, partnerLat bigint DEFAULT NULL, partnerLon bigint DEFAULT NULL, partnerF int DEFAULT NULL)
    RETURNS SETOF fieldsL17 LANGUAGE plpgsql AS $$
DECLARE
    latField binMaskFields%ROWTYPE;
    lonField binMaskFields%ROWTYPE;
    thisF int;
    posLat float8;
    posLon float8;
BEGIN
    SELECT * INTO latField FROM binMaskFields f WHERE f.maskId = pMaskId AND f.Format = 'LAT';
    SELECT * INTO lonField FROM binMaskFields f WHERE f.maskId = pMaskId AND f.Format = 'LON';
    IF partnerLat IS NOT NULL AND latField.FieldID IS NOT NULL THEN
        thisF := bitsValue(data, latField.StartBit - 1, 1)::int;
        IF coalesce(partnerF, 1 - thisF) <> thisF THEN
            SELECT lat, lon INTO posLat, posLon
            FROM cprGlobal(thisF, bitsValue(data, latField.StartBit, latField.MaxBits), bitsValue(data, lonField.StartBit, lonField.MaxBits), partnerLat, partnerLon);
        END IF;
    END IF;
    DELETE FROM tempDecodedFields;
    INSERT INTO tempDecodedFields (fieldId, maskId, fieldName, startBit, rawValue, originalValue, decodedValue, valueInvalid, description)
        SELECT f.FieldID, f.maskId, f.FieldName, f.StartBit, d.raw, d.txt, d.txt,
               coalesce(f.IncludeInvalid = 1 AND (d.raw * f.LSB < f.Low OR d.raw * f.LSB > f.High), false), f.Note
        FROM binMaskFields f
        CROSS JOIN LATERAL (SELECT bitsValue(data, f.StartBit, f.MaxBits) AS raw) AS r
        CROSS JOIN LATERAL (SELECT r.raw, CASE
            WHEN f.CodingID IS NOT NULL THEN coalesce((SELECT v.string FROM CodeDescriptiveValues v
                                                       WHERE v.codingId = f.CodingID AND v.code = r.raw ORDER BY v.Version LIMIT 1), r.raw::text)
            WHEN f.Format = 'HEX' THEN upper(lpad(to_hex(r.raw), (f.MaxBits + 3) / 4, '0'))
            WHEN f.Format = 'ALT' THEN decodeAltitude_UI((CASE WHEN f.MaxBits = 12 THEN ((r.raw & 4032) << 1) + (r.raw & 63) ELSE r.raw END)::int)
            WHEN f.Format = 'ID' THEN decodeIdent4096(r.raw::int, 13)
            WHEN f.Format = 'LAT' THEN coalesce(round(posLat::numeric, f.Precision)::text, r.raw::text)
            WHEN f.Format = 'LON' THEN coalesce(round(posLon::numeric, f.Precision)::text, r.raw::text)
            ELSE round((r.raw * f.LSB)::numeric, f.Precision)::text END AS txt) AS d
        WHERE f.maskId = pMaskId;
    RETURN QUERY
        SELECT f.FieldID, f.FieldName, t.decodedValue, f.Unit, f.StartBit, f.MaxBits, f.Format, f.LSB, f.Note, f.Low, f.High,
               f.Precision, f.CodingID, f.Editable, f.Visible, f.IncludeInvalid, t.valueInvalid
        FROM binMaskFields f JOIN tempDecodedFields t ON t.fieldId = f.FieldID
        ORDER BY f.StartBit, f.FieldID;
END
$$;

-- The same fields in layout L15.
CREATE FUNCTION decodeL15(pMaskId int, data bytea, partnerLat bigint DEFAULT NULL, partnerLon bigint DEFAULT NULL, partnerF int DEFAULT NULL)
    RETURNS SETOF fieldsL15 LANGUAGE sql AS $$
    SELECT d.FieldID, d.FieldName, d.Value, d.Unit, d.StartBit, d.MaxBits, d.Format, d.LSB, d.Note, d.Low, d.High, d.Precision,
           d.IncludeInvalid, d.ValueInvalid, d.CodingID
    FROM decodeMaskFields(pMaskId, data, partnerLat, partnerLon, partnerF) AS d
$$;

CREATE FUNCTION decodeFrame(dataPrm bytea) RETURNS SETOF fieldsL15 LANGUAGE sql AS $$
    SELECT * FROM decodeL15(maskIdOf(dataPrm), dataPrm)
$$;

-- As decodeFrame, among the masks of the XPDR filter groups.
CREATE FUNCTION decodeFrameXPDR(dataPrm bytea) RETURNS SETOF fieldsL15 LANGUAGE sql AS $$
    SELECT * FROM decodeL15(maskIdOf(dataPrm, NULL, 1), dataPrm)
$$;

-- With mask maskID, the position from the even/odd pair that dataPrm (the latest) and dataPrmref make.
CREATE FUNCTION decodeFrameFromRaw(dataPrm bytea, dataPrmref bytea, maskID int) RETURNS SETOF fieldsL15 LANGUAGE sql AS $$
    SELECT d.* FROM binMaskFields lat, binMaskFields lon,
         decodeL15(lat.maskId, dataPrm, bitsValue(dataPrmref, lat.StartBit, lat.MaxBits), bitsValue(dataPrmref, lon.StartBit, lon.MaxBits),
                   bitsValue(dataPrmref, lat.StartBit - 1, 1)::int) AS d
    WHERE lat.maskId = decodeFrameFromRaw.maskID AND lat.Format = 'LAT' AND lon.maskId = lat.maskId AND lon.Format = 'LON'
    UNION ALL
    SELECT * FROM decodeL15(decodeFrameFromRaw.maskID, dataPrm)
    WHERE NOT EXISTS (SELECT 1 FROM binMaskFields f WHERE f.maskId = decodeFrameFromRaw.maskID AND f.Format = 'LAT')
$$;

-- The fields that lie within fromBitPos .. toBitPos, the position from this frame's CPR values and the
-- partner's (the other format).
CREATE FUNCTION sp_decodeFrameForMaskId(maskID int, data bytea, vlatpartner int, vlongpartner int, fromBitPos int DEFAULT 1, toBitPos int DEFAULT 1000)
    RETURNS SETOF fieldsL17 LANGUAGE sql AS $$
    SELECT * FROM decodeMaskFields(maskID, data, vlatpartner, vlongpartner) d WHERE d.StartBit >= fromBitPos AND d.StartBit + d.MaxBits - 1 <= toBitPos
$$;

-- The same without a partner: the CPR values as they are.
CREATE FUNCTION decodeFrameForMaskId(maskID int, data bytea, fromBitPos int DEFAULT 1, toBitPos int DEFAULT 1000) RETURNS SETOF fieldsL17 LANGUAGE sql AS $$
    SELECT * FROM sp_decodeFrameForMaskId(maskID, data, NULL, NULL, fromBitPos, toBitPos)
$$;

-- The raw value of the mask's field that starts at startBit.
CREATE FUNCTION HwExecDecodeFieldProc(maskId int, startBit int, data bytea) RETURNS TABLE (value bigint) LANGUAGE sql STABLE AS $$
    SELECT bitsValue(data, f.StartBit, f.MaxBits) FROM binMaskFields f
    WHERE f.maskId = HwExecDecodeFieldProc.maskId AND f.StartBit = HwExecDecodeFieldProc.startBit
    ORDER BY f.FieldID LIMIT 1
$$;

CREATE FUNCTION sp_GetFieldValueFromData(maskId int, startBit int, data bytea) RETURNS TABLE (value bigint) LANGUAGE sql STABLE AS $$
    SELECT * FROM HwExecDecodeFieldProc(sp_GetFieldValueFromData.maskId, sp_GetFieldValueFromData.startBit, data)
$$;

-- UAT: a stored message decoded with its payload mask; a payload mask's fields from its pattern.
CREATE FUNCTION UATdecodeRcvdFrame(msgId int) RETURNS SETOF fieldsL15 LANGUAGE sql AS $$
    SELECT d.* FROM UAT_receiver u, decodeL15(u.maskId, u.data) AS d WHERE u.msgId = UATdecodeRcvdFrame.msgId
$$;

CREATE FUNCTION UAT_defaults2Temp(maskID int, doSelect int) RETURNS SETOF fieldsL17 LANGUAGE plpgsql AS $$
BEGIN
    IF doSelect = 1 THEN
        RETURN QUERY SELECT d.* FROM binMask m, decodeMaskFields(m.maskId, m.pattern) AS d WHERE m.maskId = UAT_defaults2Temp.maskID;
    ELSE
        PERFORM d.FieldID FROM binMask m, decodeMaskFields(m.maskId, m.pattern) AS d WHERE m.maskId = UAT_defaults2Temp.maskID;
    END IF;
END
$$;

-- Editing the decoded fields.
CREATE FUNCTION sp_UpdateDecodedField(pFieldID int, pValue text, pValueInvalid int DEFAULT NULL, pDescription text DEFAULT NULL)
    RETURNS void LANGUAGE sql AS $$
    UPDATE tempDecodedFields
    SET decodedValue = pValue, valueInvalid = coalesce(pValueInvalid <> 0, valueInvalid), description = coalesce(pDescription, description)
    WHERE fieldId = pFieldID
$$;

CREATE FUNCTION sp_UpdateDecodedDFField(pVarName text, pValue int) RETURNS void LANGUAGE sql AS $$
    UPDATE tempDecodedFields SET decodedValue = pValue::text WHERE fieldName = pVarName
$$;

CREATE FUNCTION sp_UpdateDecodedFieldByStartBit(pStartBit int, pValue text) RETURNS void LANGUAGE sql AS $$
    UPDATE tempDecodedFields SET decodedValue = pValue WHERE startBit = pStartBit
$$;

-- The raw value of a field from its decoded text: the inverse of the decoding; an unedited field keeps its raw value.
CREATE FUNCTION encodeField(f binMaskFields, t tempDecodedFields, frame bytea) RETURNS bigint LANGUAGE plpgsql STABLE AS $$
DECLARE
    code int;
    cpr record;
BEGIN
    IF t.decodedValue IS NOT DISTINCT FROM t.originalValue THEN
        RETURN t.rawValue;
    ELSIF f.CodingID IS NOT NULL THEN
        code := (SELECT v.code FROM CodeDescriptiveValues v WHERE v.codingId = f.CodingID AND v.string = t.decodedValue ORDER BY v.Version LIMIT 1);
        IF code IS NOT NULL THEN
            RETURN code;
        END IF;
    ELSIF f.Format = 'HEX' THEN
        RETURN ('x' || lpad(t.decodedValue, 16, '0'))::bit(64)::bigint;
    ELSIF f.Format = 'ALT' THEN
        code := encodeAltitude(round(t.decodedValue::numeric)::int, bitOf(t.rawValue::int, 4));
        RETURN CASE WHEN f.MaxBits = 12 THEN ((code >> 1) & 4032) + (code & 63) ELSE code END;
    ELSIF f.Format = 'ID' THEN
        RETURN encodeIdent4096(t.decodedValue, 13);
    ELSIF f.Format IN ('LAT', 'LON') AND t.decodedValue LIKE '%.%' THEN
        SELECT * INTO cpr FROM tempDecodedFields lat, tempDecodedFields lon, binMaskFields lf, binMaskFields nf,
            cprEncode(lat.decodedValue::float8, lon.decodedValue::float8, bitsValue(frame, lf.StartBit - 1, 1)::int)
        WHERE lat.fieldId = lf.FieldID AND lf.maskId = f.maskId AND lf.Format = 'LAT'
          AND lon.fieldId = nf.FieldID AND nf.maskId = f.maskId AND nf.Format = 'LON';
        RETURN CASE WHEN f.Format = 'LAT' THEN cpr.yz ELSE cpr.xz END;
    END IF;
    RETURN round(t.decodedValue::numeric / f.LSB)::bigint;
END
$$;

-- The frame built from the mask's pattern with each decoded field put back into its bits.
CREATE FUNCTION sp_GetEncodingFrame(pMaskID int) RETURNS TABLE (frame bytea) LANGUAGE plpgsql AS $$
DECLARE
    b bytea := (SELECT pattern FROM binMask WHERE maskId = pMaskID);
    r record;
BEGIN
    FOR r IN SELECT f, t FROM tempDecodedFields t JOIN binMaskFields f ON f.FieldID = t.fieldId
             WHERE t.maskId = pMaskID AND coalesce(t.decodedValue, '') <> '' ORDER BY f.StartBit, f.FieldID LOOP
        b := putBits(b, (r.f).StartBit, (r.f).MaxBits, encodeField(r.f, r.t, b));
    END LOOP;
    RETURN QUERY SELECT b;
END
$$;

-- ATE lines: an AddATEFrame record is byte 0 Mode, 1 Ant, 2 WS, 3 Quad, 4 slot, 5 second-interrogation
-- flag, 6-7 reply delay (big-endian), 8-10 AA, then the reply frame (none: no reply).
CREATE TABLE ATE_rcvd (
    lineId serial PRIMARY KEY,
    tStamp timestamp NOT NULL DEFAULT clock_timestamp(),
    Mode int NOT NULL,
    Ant int NOT NULL,
    WS int NOT NULL,
    Quad int NOT NULL,
    slot int NOT NULL,
    isSecond int NOT NULL,
    delay int NOT NULL,
    AA int NOT NULL,
    reply bytea
);

-- The last line that getLastRcvdATELines has shown.
CREATE TABLE ateShown (lastId int NOT NULL);
INSERT INTO ateShown (lastId) VALUES (0);

CREATE FUNCTION sp_ATELinesInsertData(pRawData bytea) RETURNS void LANGUAGE sql AS $$
    INSERT INTO ATE_rcvd (Mode, Ant, WS, Quad, slot, isSecond, delay, AA, reply)
    VALUES (get_byte(pRawData, 0), get_byte(pRawData, 1), get_byte(pRawData, 2), get_byte(pRawData, 3), get_byte(pRawData, 4),
            get_byte(pRawData, 5), bitsValue(pRawData, 49, 16), bitsValue(pRawData, 65, 24), nullif(substring(pRawData FROM 12), ''::bytea))
$$;

CREATE VIEW ATE_ContRaw AS
    SELECT lineId, tStamp, Mode, Ant, WS, Quad, slot, isSecond, delay, AA, reply FROM ATE_rcvd;

CREATE TYPE ateLine AS (Mode int, AA text, WS int, Quad int, Ant int, tStamp timestamp);

-- The lines newest first; with update 1 only those since the previous call.
CREATE FUNCTION getLastRcvdATELines("update" int) RETURNS SETOF ateLine LANGUAGE plpgsql AS $$
DECLARE
    since int := CASE WHEN "update" = 1 THEN (SELECT lastId FROM ateShown) ELSE 0 END;
    upto int := (SELECT max(lineId) FROM ATE_rcvd);
BEGIN
    RETURN QUERY SELECT a.Mode, formatAA(a.AA), a.WS, a.Quad, a.Ant, a.tStamp FROM ATE_rcvd a
        WHERE a.lineId > since AND a.lineId <= upto ORDER BY a.lineId DESC;
    UPDATE ateShown SET lastId = upto WHERE upto IS NOT NULL;
END
$$;

-- The last cnt lines, oldest first when asc is 1.
CREATE FUNCTION getLastATEFrames(cnt int, "asc" int) RETURNS SETOF ateLine LANGUAGE sql STABLE AS $$
    SELECT l.Mode, formatAA(l.AA), l.WS, l.Quad, l.Ant, l.tStamp
    FROM (SELECT * FROM ATE_rcvd ORDER BY lineId DESC LIMIT cnt) AS l
    ORDER BY CASE WHEN "asc" = 1 THEN l.lineId ELSE -l.lineId END
$$;

CREATE FUNCTION getIntRplCnts(mode int) RETURNS TABLE (Mode int, Interrogations int, Replies int) LANGUAGE sql STABLE AS $$
    SELECT getIntRplCnts.mode, count(*)::int, count(reply)::int FROM ATE_rcvd a WHERE a.Mode = getIntRplCnts.mode
$$;

CREATE FUNCTION getReplyContent() RETURNS text LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT upper(encode(reply, 'hex')) FROM ATE_rcvd WHERE reply IS NOT NULL ORDER BY lineId DESC LIMIT 1), '')
$$;

CREATE FUNCTION getReplyDelay(mode int) RETURNS int LANGUAGE sql STABLE AS $$
    SELECT coalesce(round(avg(delay))::int, 0) FROM ATE_rcvd a WHERE a.Mode = getReplyDelay.mode AND a.reply IS NOT NULL
$$;

CREATE FUNCTION getReplyJitter(mode int) RETURNS int LANGUAGE sql STABLE AS $$
    SELECT coalesce(max(delay) - min(delay), 0) FROM ATE_rcvd a WHERE a.Mode = getReplyJitter.mode AND a.reply IS NOT NULL
$$;

-- Mean delay, mean and largest absolute deviation from it, of delays; all 0 when there is none.
CREATE FUNCTION delayFigures(delays int[], OUT rplDelay int, OUT rplJitter int, OUT rplJitterMax int) LANGUAGE sql IMMUTABLE AS $$
    SELECT coalesce(round(m)::int, 0), coalesce(round(avg(abs(d - m)))::int, 0), coalesce(round(max(abs(d - m)))::int, 0)
    FROM (SELECT avg(d) AS m FROM unnest(delays) AS d) AS mean LEFT JOIN unnest(delays) AS d ON true
    GROUP BY m
$$;

-- Over the last sampleCntPrm replies of first (IsSecond 0) or second (1) interrogations.
CREATE FUNCTION getReplyDelayDblInt(IsSecond int, sampleCntPrm int, OUT rplDelay int, OUT rplJitter int, OUT rplJitterMax int) LANGUAGE sql STABLE AS $$
    SELECT * FROM delayFigures(ARRAY(SELECT delay FROM ATE_rcvd a WHERE a.isSecond = getReplyDelayDblInt.IsSecond AND a.reply IS NOT NULL
                                     ORDER BY a.lineId DESC LIMIT sampleCntPrm))
$$;

-- Over the last sampleCnt replies in the slot (slot numbers taken modulo slotCnt).
CREATE FUNCTION getReplyDelay10BitSlot(slot int, slotCnt int, sampleCnt int, OUT rplDelay int, OUT rplJitter int, OUT rplJitterMax int)
    LANGUAGE sql STABLE AS $$
    SELECT * FROM delayFigures(ARRAY(SELECT delay FROM ATE_rcvd a WHERE a.slot % slotCnt = getReplyDelay10BitSlot.slot AND a.reply IS NOT NULL
                                     ORDER BY a.lineId DESC LIMIT sampleCnt))
$$;

-- The latest reply in the slot: its address, its frame (binary(14), zero-padded) and its delay.
CREATE FUNCTION getReplyData10BitSlot(slot int, slotcnt int, OUT AA int, OUT Data bytea, OUT delay int) LANGUAGE sql STABLE AS $$
    SELECT coalesce(a.AA, 0), substring(coalesce(a.reply, ''::bytea) || decode(repeat('00', 14), 'hex') FROM 1 FOR 14), coalesce(a.delay, 0)
    FROM (SELECT 1) AS one LEFT JOIN LATERAL (SELECT * FROM ATE_rcvd r WHERE r.slot % slotcnt = getReplyData10BitSlot.slot AND r.reply IS NOT NULL
                                              ORDER BY r.lineId DESC LIMIT 1) AS a ON true
$$;

-- Replies per interrogation x 100, of first (IsSecond 0) or second (1) interrogations.
CREATE FUNCTION getReplyPercentDblInt(IsSecond int, OUT rplPercent float8) LANGUAGE sql STABLE AS $$
    SELECT coalesce(100.0 * count(reply) / nullif(count(*), 0), 0)::float8 FROM ATE_rcvd a WHERE a.isSecond = getReplyPercentDblInt.IsSecond
$$;

-- DO-317 targets.
CREATE TABLE DO317Targets (
    targetId int PRIMARY KEY,
    data bytea NOT NULL
);

CREATE FUNCTION sp_GetDO317Targets(pid int, pdata bytea) RETURNS void LANGUAGE sql AS $$
    INSERT INTO DO317Targets (targetId, data) VALUES (pid, pdata) ON CONFLICT (targetId) DO UPDATE SET data = EXCLUDED.data
$$;

CREATE FUNCTION sp_GetDO317Data() RETURNS TABLE (data bytea) LANGUAGE sql STABLE AS $$
    SELECT t.data FROM DO317Targets t ORDER BY t.targetId
$$;

-- Transponder (XPDR) messages: each is the frames of one mask; DefaultSelected is the seeded selection.
CREATE TABLE Messages (
    MessageId int PRIMARY KEY,
    MessageName varchar(50) NOT NULL,
    Selected int NOT NULL,
    DefaultSelected int NOT NULL,
    IsPosition int NOT NULL DEFAULT 0,
    FPGAIndex int NOT NULL,
    Defined int NOT NULL DEFAULT 1,
    RegisterNumber int NOT NULL DEFAULT 0,
    GroupId int NOT NULL REFERENCES filterGroups (GroupId),
    maskId int REFERENCES binMask (maskId)
);
INSERT INTO Messages (MessageId, MessageName, Selected, DefaultSelected, IsPosition, FPGAIndex, Defined, RegisterNumber, GroupId, maskId) VALUES
    (1, 'Altitude Reply', 1, 1, 0, 0, 1, 0, 1, 2),
    (2, 'Identity Reply', 0, 0, 0, 0, 1, 0, 1, 3),
    (3, 'All-Call Reply', 0, 0, 0, 0, 1, 0, 1, 5),
    (4, 'Aircraft Identification', 0, 0, 0, 1, 1, 8, 2, 7),
    (5, 'Airborne Position', 1, 1, 1, 1, 1, 5, 2, 8),
    (6, 'Airborne Velocity', 0, 0, 0, 1, 1, 9, 2, 9),
    (7, 'Surface Position', 0, 0, 1, 1, 0, 6, 2, NULL),
    (8, 'Data Link Capability', 0, 0, 0, 2, 1, 16, 3, 13),
    (9, 'Comm-B Identification', 0, 0, 0, 2, 1, 32, 3, 14);

CREATE FUNCTION sp_SetXPDRMessages(pTrap int, pMessageID int) RETURNS void LANGUAGE sql AS $$
    UPDATE Messages SET Selected = pTrap WHERE MessageId = pMessageID
$$;

CREATE FUNCTION sp_SetXPDRFilterGroup(pTrap int, pgroupID int) RETURNS void LANGUAGE sql AS $$
    UPDATE filterGroups SET Active = pTrap WHERE GroupId = pgroupID
$$;

CREATE FUNCTION sp_InitializeMessagesSelected() RETURNS void LANGUAGE sql AS $$
    UPDATE Messages SET Selected = DefaultSelected
$$;

CREATE FUNCTION Xpdr_triggerOnOff(On_Off int) RETURNS void LANGUAGE sql AS $$
    SELECT sp_SetSessionVarInitValue('xpdrTrigger', On_Off)
$$;

-- The antenna each signal generator uses.
CREATE TABLE generatorAntenna (
    gen int PRIMARY KEY,
    antenna int NOT NULL
);

CREATE FUNCTION sp_SetGenToAntenna(pGen int, pAntenna int) RETURNS void LANGUAGE sql AS $$
    INSERT INTO generatorAntenna (gen, antenna) VALUES (pGen, pAntenna) ON CONFLICT (gen) DO UPDATE SET antenna = EXCLUDED.antenna
$$;

-- The transponder's squitters: the received frames of the selected messages of the last second.
CREATE TABLE XpdrSquitters (
    SquitterID int PRIMARY KEY,
    MessageId int NOT NULL,
    ms bigint NOT NULL,
    data bytea NOT NULL
);

CREATE FUNCTION sp_ExtractXpdrSquitters() RETURNS void LANGUAGE sql AS $$
    INSERT INTO XpdrSquitters (SquitterID, MessageId, ms, data)
        SELECT r.SquitterID, m.MessageId, r.ms, r.data
        FROM RcvdSquitters r JOIN Messages m ON m.maskId = r.maskId
        WHERE m.Selected = 1 AND m.Defined = 1 AND r.ms >= nowMs() - 1000
    ON CONFLICT (SquitterID) DO NOTHING
$$;

CREATE FUNCTION sp_DeleteOldXpdrSquitters() RETURNS void LANGUAGE sql AS $$
    DELETE FROM XpdrSquitters WHERE ms < nowMs() - 1000
$$;

-- For each selected message, its frames per second: those of the last second in XpdrSquitters.
CREATE FUNCTION XPDR_GetRates_Data() RETURNS TABLE (MessageId int, MessageName varchar, Rate int) LANGUAGE sql STABLE AS $$
    SELECT m.MessageId, m.MessageName, count(x.SquitterID)::int
    FROM Messages m LEFT JOIN XpdrSquitters x ON x.MessageId = m.MessageId AND x.ms >= nowMs() - 1000
    WHERE m.Selected = 1 AND m.Defined = 1
    GROUP BY m.MessageId, m.MessageName
    ORDER BY m.MessageId
$$;

-- DME channels 17X-59Y and 70X-126Y paired with VOR 108.00-117.95 MHz.
CREATE TABLE DMEChannels (
    Channel varchar(4) PRIMARY KEY,
    VOR float8 NOT NULL
);
INSERT INTO DMEChannels (Channel, VOR)
    SELECT n || xy, round(CASE WHEN n <= 59 THEN 108.00 + (n - 17) * 0.1 ELSE 112.30 + (n - 70) * 0.1 END
                          + CASE WHEN xy = 'Y' THEN 0.05 ELSE 0 END, 2)::float8
    FROM generate_series(17, 126) AS n, unnest(ARRAY['X', 'Y']) AS xy
    WHERE n <= 59 OR n >= 70;

-- Generator power correction for each target attenuation: attenuator code, path and power.
CREATE TABLE powerCorrection (
    targetAtt int PRIMARY KEY,
    code int NOT NULL,
    path int NOT NULL,
    pwr int NOT NULL
);
INSERT INTO powerCorrection (targetAtt, code, path, pwr) VALUES
    (0, 0, 1, 0), (10, 40, 1, -10), (20, 80, 1, -20), (30, 120, 2, -30), (40, 160, 2, -40), (50, 200, 3, -50), (60, 240, 3, -60);

-- Runs the string it is given as SQL in this database.
CREATE FUNCTION Cal_execStr(data text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE data;
END
$$;
