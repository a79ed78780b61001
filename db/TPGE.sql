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
    ('msaddresshexformat', 0, 0), ('relativeTime', 0, 0), ('squitterId2decode', 0, 0), ('forceGray', 0, 0), ('t0', 0, 0);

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
