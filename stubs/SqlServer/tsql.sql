-- T-SQL shim for the SQL Server stand-in (not SQL Server itself): loaded into each database
-- before its own file, it holds the parts of SQL Server's surface that the code names.
CREATE EXTENSION IF NOT EXISTS citext;
CREATE SCHEMA dbo;
CREATE SCHEMA sys;
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET search_path = dbo, public', current_database()); END $$;
SET search_path = dbo, public;

CREATE VIEW sys.tables AS
    SELECT c.relname::citext AS name, c.oid::int AS object_id
    FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
    WHERE c.relkind IN ('r', 'p') AND n.nspname = 'dbo';

CREATE VIEW sys.columns AS
    SELECT a.attrelid::int AS object_id, a.attname::citext AS name
    FROM pg_attribute a
    WHERE a.attnum > 0 AND NOT a.attisdropped;

CREATE FUNCTION public.object_id(objectName text) RETURNS int LANGUAGE sql STABLE AS $$
    SELECT c.oid::int FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
    WHERE n.nspname = 'dbo' AND lower(c.relname) = lower(objectName)
$$;

CREATE FUNCTION public.tsql_concat(a text, b text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT a || b $$;
CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_concat);
