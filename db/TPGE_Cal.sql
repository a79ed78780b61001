-- Database TPGE_Cal: the test set's calibration (PostgreSQL dialect, schema dbo).

CREATE TABLE Cal_Info (
    CalID int PRIMARY KEY,
    Cal_Date timestamp NOT NULL,
    Result varchar(20) NOT NULL,
    ver_spare varchar(20),
    VeryLow_Table int NOT NULL
);
INSERT INTO Cal_Info (CalID, Cal_Date, Result, ver_spare, VeryLow_Table) VALUES (1, '2026-11-02 10:00', 'Complete', 'NEW', 1);

-- Log-amplifier detector response of each receiver.
CREATE TABLE Cal_RxLogAmp (
    id serial PRIMARY KEY,
    rcvr int NOT NULL,
    Freq int NOT NULL,
    dBin float8 NOT NULL,
    dBout float8 NOT NULL,
    dB_SA float8 NOT NULL
);
INSERT INTO Cal_RxLogAmp (rcvr, Freq, dBin, dBout, dB_SA)
    SELECT r, f, d, round((d * 0.95 + 2 - r * 0.5)::numeric, 2)::float8, d + 0.3
    FROM generate_series(0, 1) AS r, unnest(ARRAY[1030, 1090]) AS f, generate_series(-80, 0, 10) AS d;

-- Receive path loss (path, dB) and phase (ph, degrees) of each channel; rows with ch < 0 carry the
-- frequency correction of receiver -ch - 1 in freq.
CREATE TABLE Cal_RxPortPath (
    calId int NOT NULL,
    ch int NOT NULL,
    freq int NOT NULL,
    path float8 NOT NULL,
    ph float8 NOT NULL
);
INSERT INTO Cal_RxPortPath (calId, ch, freq, path, ph)
    SELECT 1, c, f, -(20 + c * 0.5 + (f - 1030) / 20.0), c * 11.25
    FROM generate_series(0, 7) AS c, unnest(ARRAY[1030, 1090]) AS f
    UNION ALL VALUES (1, -1, 12, 0.0, 0.0), (1, -2, -8, 0.0, 0.0);

CREATE TABLE Cal_phaseCorrection (
    rec int NOT NULL,
    idx int NOT NULL,
    IQgen float8 NOT NULL,
    NA float8 NOT NULL,
    PRIMARY KEY (rec, idx)
);
INSERT INTO Cal_phaseCorrection (rec, idx, IQgen, NA)
    SELECT r, i, r * 90 + i * 1.5, r * 90 + i * 1.25 FROM generate_series(0, 1) AS r, generate_series(0, 3) AS i;

-- External power range: the attenuator setting (coarse dB x 256 + fine quarter-dB steps) that gives
-- pwr dBm at a port from a generator through switch path sw.
CREATE TABLE Cal_ExtPwrRng (
    Freq int NOT NULL,
    port int NOT NULL,
    gen int NOT NULL,
    pwr int NOT NULL,
    sw int NOT NULL,
    setting int NOT NULL
);
INSERT INTO Cal_ExtPwrRng (Freq, port, gen, pwr, sw, setting)
    SELECT f, p, g, w, s, floor(a)::int * 256 + ((a - floor(a)) * 4)::int
    FROM generate_series(1, 2) AS p, generate_series(1, 2) AS g, generate_series(0, 1) AS s, generate_series(-60, 0, 10) AS w,
         unnest(ARRAY[1030, 1090]) AS f,
         LATERAL (SELECT -w + 10 * p + 2 * g + 6 * s + CASE WHEN f = 1090 THEN 0.25 ELSE 0 END AS a) AS att;

-- Generator power tables; Freq 0 holds the table that does not depend on frequency.
CREATE TABLE Cal_PowerTable (
    Freq int NOT NULL,
    topBot int NOT NULL,
    port int NOT NULL,
    idx int NOT NULL,
    value float8 NOT NULL,
    PRIMARY KEY (Freq, topBot, port, idx)
);
INSERT INTO Cal_PowerTable (Freq, topBot, port, idx, value)
    SELECT f, t, p, i, -4 * i - p - t * 0.5 - CASE WHEN f = 1090 THEN 0.25 ELSE 0 END
    FROM unnest(ARRAY[0, 1030, 1090]) AS f, generate_series(0, 1) AS t, generate_series(1, 2) AS p, generate_series(0, 15) AS i;

CREATE FUNCTION TS_getPowerTable(topBot int, port int, freq int DEFAULT 0) RETURNS TABLE (idx int, value float8) LANGUAGE sql STABLE AS $$
    SELECT t.idx, t.value FROM Cal_PowerTable t
    WHERE t.Freq = TS_getPowerTable.freq AND t.topBot = TS_getPowerTable.topBot AND t.port = TS_getPowerTable.port
    ORDER BY t.idx
$$;

-- The attenuator setting, in quarter-dB steps, that gives power at the port: interpolated between the
-- calibrated rows around it; none outside them.
CREATE FUNCTION get025Code(port int, gen int, pSw int, frq int, power float8) RETURNS TABLE (sw int, fullcode int) LANGUAGE plpgsql STABLE AS $$
DECLARE
    lo Cal_ExtPwrRng%ROWTYPE;
    hi Cal_ExtPwrRng%ROWTYPE;
    loAtt float8;
    att float8;
BEGIN
    SELECT * INTO lo FROM Cal_ExtPwrRng r
    WHERE r.Freq = frq AND r.port = get025Code.port AND r.gen = get025Code.gen AND r.sw = pSw AND r.pwr <= power
    ORDER BY r.pwr DESC LIMIT 1;
    SELECT * INTO hi FROM Cal_ExtPwrRng r
    WHERE r.Freq = frq AND r.port = get025Code.port AND r.gen = get025Code.gen AND r.sw = pSw AND r.pwr >= power
    ORDER BY r.pwr LIMIT 1;
    IF lo.setting IS NULL OR hi.setting IS NULL THEN
        RETURN;
    END IF;
    loAtt := lo.setting / 256 + (lo.setting % 256) * 0.25;
    att := loAtt;
    IF hi.pwr <> lo.pwr THEN
        att := round(4 * (loAtt + (power - lo.pwr) * (hi.setting / 256 + (hi.setting % 256) * 0.25 - loAtt) / (hi.pwr - lo.pwr))) / 4;
    END IF;
    RETURN QUERY SELECT lo.sw, floor(att)::int * 256 + ((att - floor(att)) * 4)::int;
END
$$;
