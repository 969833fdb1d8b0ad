-- Stand-in for the Obbetec server's system catalog and monitor tables: the schema "system" of the
-- stand-in server (stubs/obbetec-server), as views over pg_catalog and the pg_stat views.
-- Each Obbetec database is a schema; ids are oids; names are kept in lower case and compare
-- without regard to case.
-- Loaded by psql on every start, with -v port=PORT; it can be run again.

set client_min_messages = warning;

create schema if not exists system;

-- The cluster's instance list; "alter cluster" edits it through the functions below.
create table if not exists system.instances (
	id integer primary key,
	endpoint text not null unique,
	current integer not null default 0
);
insert into system.instances (id, endpoint, current)
	select 0, 'localhost:' || :'port', 1
	where not exists (select 1 from system.instances where current = 1);

-- Obbetec's guid type is told apart from uniqueidentifier (uuid) by this domain.
do $$ begin
	create domain system.guid as uuid;
exception when duplicate_object then null;
end $$;

create extension if not exists pg_buffercache with schema system;
create extension if not exists dblink with schema system;
-- Names compare without regard to case: the views give them as citext, whose operators must be
-- found whatever the search path is.
create extension if not exists citext with schema pg_catalog;

-- True for a schema that is an Obbetec database, false for PostgreSQL's own and "system".
create or replace function system.is_catalog(n name) returns boolean
language sql immutable as $$
	select n not in ('system', 'public', 'information_schema') and n !~ '^pg_'
$$;

-- Obbetec type code (Column.ColumnTypes) of a PostgreSQL type; any other type counts as text.
create or replace function system.type_code(t oid) returns integer
language sql stable as $$
	select case
		when t = 'system.guid'::regtype then 72
		when t = 'int2'::regtype then 2
		when t = 'int4'::regtype then 3
		when t = 'int8'::regtype then 32769
		when t = 'float8'::regtype then 6
		when t = 'float4'::regtype then 4
		when t in ('timestamp'::regtype, 'timestamptz'::regtype, 'date'::regtype) then 7
		when t in ('varchar'::regtype, 'bpchar'::regtype) then 8
		when t = 'bytea'::regtype then 32771
		when t = 'uuid'::regtype then 32768
		else 32770
	end
$$;

-- A column default as the user wrote it: '5'::bigint gives 5, 'it''s'::text gives it's.
create or replace function system.default_text(e text) returns text
language sql immutable as $$
	select case when e ~ '^''.*''::[^'']+$'
		then replace(substring(e from '^''(.*)''::[^'']+$'), '''''', '''')
		else e end
$$;

-- Column numbers joined and ended by "|": {3,5} gives 3|5|.
create or replace function system.keys(k int2[]) returns text
language sql immutable as $$
	select coalesce(string_agg(x::text || '|', '' order by o), '')
	from unnest(k) with ordinality as u(x, o)
$$;

-- The partitioning column of a table is kept as its column number in the table's comment.
create or replace function system.set_partition(t text, col text, flag boolean) returns void
language plpgsql as $$
declare
	rel regclass := t::regclass;
	num integer;
begin
	select attnum into num from pg_attribute
		where attrelid = rel and attname = col and not attisdropped;
	if flag then
		execute format('comment on table %s is %L', rel, num::text);
	elsif obj_description(rel, 'pg_class') = num::text then
		execute format('comment on table %s is null', rel);
	end if;
end
$$;

-- "drop constraint N" of alter table: a constraint, or else a plain index; none is no error
-- (dropping a column has already dropped its indexes).
create or replace function system.drop_constraint(t text, n text) returns void
language plpgsql as $$
declare
	rel regclass := t::regclass;
	idx regclass;
begin
	if exists (select 1 from pg_constraint where conrelid = rel and conname = n) then
		execute format('alter table %s drop constraint %I', rel, n);
		return;
	end if;
	select i.indexrelid into idx from pg_index i join pg_class c on c.oid = i.indexrelid
		where i.indrelid = rel and c.relname = n;
	if idx is not null then
		execute format('drop index %s', idx);
	end if;
end
$$;

-- Keeps the procedure text as the user wrote it, for sysprocedures.sql.
create or replace function system.set_procedure_sql(p text, body text) returns void
language plpgsql as $$
begin
	execute format('comment on procedure %s is %L', p::regproc::oid::regprocedure, body);
end
$$;

-- The members of a cluster share one instance list: set_instances makes list (json of id and
-- endpoint) this server's own, the row of endpoint e current; send_instances does it on the
-- server at e (through dblink_exec, which takes a call but not a select), share_instances on
-- every other member.
create or replace procedure system.set_instances(list text, e text)
language sql as $$
	delete from system.instances;
	insert into system.instances (id, endpoint, current)
		select id, endpoint, (endpoint = e)::integer from json_to_recordset(list::json) as x(id integer, endpoint text);
$$;

create or replace function system.send_instances(e text, list text) returns void
language sql as $$
	select system.dblink_exec(format('host=%s port=%s user=postgres dbname=%s', split_part(e, ':', 1),
		split_part(e, ':', 2), current_database()), format('call system.set_instances(%L, %L)', list, e));
$$;

create or replace function system.share_instances() returns void
language plpgsql as $$
begin
	perform system.send_instances(endpoint, (select json_agg(json_build_object('id', id, 'endpoint', endpoint))
		from system.instances)::text) from system.instances where current = 0;
end
$$;

-- "alter cluster ( add endpoint 'E' )".
create or replace function system.add_endpoint(e text) returns void
language plpgsql as $$
begin
	if exists (select 1 from system.instances where endpoint = e) then
		raise exception 'endpoint % is already in the cluster', e;
	end if;
	insert into system.instances (id, endpoint, current)
		select coalesce(max(id), -1) + 1, e, 0 from system.instances;
	perform system.share_instances();
end
$$;

-- "alter cluster ( drop instance N )": the dropped server is given back a list of its own alone
-- (one that is down is dropped all the same, and not told).
create or replace function system.drop_instance(n integer) returns void
language plpgsql as $$
declare
	e text;
begin
	if exists (select 1 from system.instances where id = n and current = 1) then
		raise exception 'instance % is the current instance and cannot be dropped', n;
	end if;
	delete from system.instances where id = n returning endpoint into e;
	if not found then
		raise exception 'instance % is not in the cluster', n;
	end if;
	begin
		perform system.send_instances(e, json_build_array(json_build_object('id', 0, 'endpoint', e))::text);
	exception when sqlclient_unable_to_establish_sqlconnection then
		null;
	end;
	perform system.share_instances();
end
$$;

create or replace function system.instance_id() returns integer
language sql stable as $$
	select id from system.instances where current = 1
$$;

drop view if exists system.syscatalogs, system.systables, system.syscolumns, system.sysindexes,
	system.sysprocedures, system.sysinstances, system.msessions, system.mtables,
	system.mtransactions, system.mtransactionlog, system.mlocks, system.mpagecache,
	system.mnetwork, system.mprocesses cascade;

create view system.syscatalogs as
select n.oid::bigint as id,
	n.nspname::text::citext as name,
	current_setting('data_directory') || '/' || n.nspname as path,
	0 as locale
from pg_namespace n
where system.is_catalog(n.nspname);

create view system.systables as
select c.oid::bigint as id,
	c.relname::text::citext as name,
	c.relnamespace::bigint as catalog_id,
	current_setting('data_directory') || '/' || pg_relation_filepath(c.oid) as path,
	coalesce(s.n_live_tup, 0) as count,
	case when obj_description(c.oid, 'pg_class') ~ '^[0-9]+$'
		then obj_description(c.oid, 'pg_class')::integer else -1 end as part_fld,
	c.oid::bigint as creation_stamp_id,
	greatest(s.last_analyze, s.last_autoanalyze) as stats_timestamp
from pg_class c
	join pg_namespace n on n.oid = c.relnamespace
	left join pg_stat_user_tables s on s.relid = c.oid
where c.relkind in ('r', 'p') and system.is_catalog(n.nspname);

create view system.syscolumns as
select a.attrelid::bigint as table_id,
	row_number() over (partition by a.attrelid order by a.attnum)::integer as position,
	a.attnum::integer as id,
	a.attname::text::citext as name,
	system.type_code(a.atttypid) as type,
	case when a.atttypmod > 4 then a.atttypmod - 4 when a.attlen > 0 then a.attlen else 0 end
		as type_sz,
	coalesce(system.default_text(pg_get_expr(d.adbin, d.adrelid)), '') as "default",
	'' as default_func,
	(not a.attnotnull)::integer as nullable,
	coalesce(col_description(a.attrelid, a.attnum), '') as comment,
	exists (select 1 from pg_index i where i.indrelid = a.attrelid and i.indisunique
		and i.indnkeyatts = 1 and i.indkey[0] = a.attnum)::integer as "unique",
	coalesce((select st.stawidth from pg_statistic st where st.starelid = a.attrelid
		and st.staattnum = a.attnum and not st.stainherit), 0) as avg
from pg_attribute a
	join pg_class c on c.oid = a.attrelid
	join pg_namespace n on n.oid = c.relnamespace
	left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum = a.attnum
where a.attnum > 0 and not a.attisdropped and c.relkind in ('r', 'p')
	and system.is_catalog(n.nspname)
order by a.attrelid, a.attnum;

-- Index id 0 is the primary key; foreign keys name the referenced table (ref_table_id, its
-- creation_stamp_id) and the referenced index (ref_id, 0 for its primary key).
create view system.sysindexes as
select i.indrelid::bigint as table_id,
	case when i.indisprimary then 0 else i.indexrelid::bigint end as id,
	ic.relname::text::citext as name,
	system.keys(i.indkey::int2[]) as keys,
	-1::bigint as ref_table_id,
	-1::bigint as ref_id,
	0 as on_update,
	0 as on_delete,
	i.indisunique::integer as "unique"
from pg_index i
	join pg_class ic on ic.oid = i.indexrelid
	join pg_class c on c.oid = i.indrelid
	join pg_namespace n on n.oid = c.relnamespace
where c.relkind in ('r', 'p') and system.is_catalog(n.nspname)
union all
select f.conrelid::bigint,
	f.oid::bigint,
	f.conname::text::citext,
	system.keys(f.conkey),
	f.confrelid::bigint,
	case when ri.indisprimary then 0 else f.conindid::bigint end,
	(f.confupdtype = 'c')::integer,
	(f.confdeltype = 'c')::integer,
	0
from pg_constraint f
	join pg_namespace n on n.oid = f.connamespace
	left join pg_index ri on ri.indexrelid = f.conindid
where f.contype = 'f' and system.is_catalog(n.nspname);

create view system.sysprocedures as
select p.oid::bigint as proc_id,
	p.proname::text::citext as name,
	coalesce(obj_description(p.oid, 'pg_proc'), p.prosrc) as sql,
	p.pronamespace::bigint as catalog_id
from pg_proc p
	join pg_namespace n on n.oid = p.pronamespace
where p.prokind = 'p' and system.is_catalog(n.nspname);

create view system.sysinstances as
select id, endpoint, current from system.instances;

-- Sessions: exec_state follows Session.RunningState, tran_state Session.TransactionState.
create view system.msessions as
select system.instance_id() as instance_id,
	a.pid as id,
	case a.wait_event_type when 'IPC' then 1 when 'IO' then 2 when 'Lock' then 3
		when 'LWLock' then 4 when 'BufferPin' then 4 else 0 end as exec_state,
	0::bigint as ph_pages_io,
	0::bigint as lg_pages_io,
	a.backend_xid::text::bigint as tran_id,
	case when a.state = 'idle in transaction (aborted)' then 4
		when a.xact_start is null then 0
		when a.backend_xid is not null then 2
		else 1 end as tran_state,
	0 as tran_iso,
	(a.state is distinct from 'idle in transaction'
		and a.state is distinct from 'idle in transaction (aborted)')::integer as tran_auto_commit,
	(select count(*) from pg_locks l where l.pid = a.pid and l.granted)::integer as locks,
	(select b.backend_xid::text::bigint from pg_stat_activity b
		where b.pid = (pg_blocking_pids(a.pid))[1]) as blocked_by_tran_id,
	'' as error,
	a.query as sql
from pg_stat_activity a
where a.backend_type = 'client backend' and a.datname = current_database();

-- Per table figures; the "per second" ones are counters since the server started.
create view system.mtables as
select system.instance_id() as instance_id,
	s.relid::bigint as id,
	s.n_live_tup as ncount,
	c.relpages::bigint as dpages,
	s.n_tup_ins as inserts_sec,
	s.n_tup_del as deletes_sec,
	s.n_tup_upd as updates_sec,
	coalesce(s.seq_scan, 0) + coalesce(s.idx_scan, 0) as selects_sec,
	case when io.heap_blks_hit + io.heap_blks_read > 0
		then round(100.0 * io.heap_blks_hit / (io.heap_blks_hit + io.heap_blks_read), 2)
		else 0 end as cache_hit_ratio,
	io.heap_blks_hit as cache_page_io_sec,
	io.heap_blks_read as disk_page_io_sec,
	round(pg_total_relation_size(s.relid) / 1048576.0, 3) as file_size,
	0::bigint as page_split_sec,
	0::bigint as page_alloc_sec,
	0::bigint as page_free_sec
from pg_stat_user_tables s
	join pg_statio_user_tables io on io.relid = s.relid
	join pg_class c on c.oid = s.relid
where system.is_catalog(s.schemaname);

create view system.mtransactions as
select system.instance_id() as instance_id,
	(select count(*) from pg_stat_activity a where a.datname = d.datname
		and a.backend_type = 'client backend' and a.xact_start is not null) as exec_tran,
	d.xact_commit + d.xact_rollback as tran_sec,
	d.xact_commit as commit_sec,
	d.xact_rollback as abort_sec
from pg_stat_database d
where d.datname = current_database();

create view system.mtransactionlog as
select system.instance_id() as instance_id,
	w.wal_bytes as log_bytes_sec,
	w.wal_write as disk_sec,
	w.wal_sync as commit_sec,
	(select round(sum(size) / 1048576.0, 3) from pg_ls_waldir()) as file_size
from pg_stat_wal w;

create view system.mlocks as
select system.instance_id() as instance_id,
	d.deadlocks as deadlock_sec,
	(select count(*) from pg_locks where granted) as grant_locks,
	(select count(*) from pg_locks where granted) as lock_sec,
	(select count(distinct pid) from pg_locks where not granted) as block_tran
from pg_stat_database d
where d.datname = current_database();

create view system.mpagecache as
select system.instance_id() as instance_id,
	(select count(*) from system.pg_buffercache where relfilenode is null) as free,
	(select count(*) from system.pg_buffercache where pinning_backends > 0) as pinned,
	(select count(*) from system.pg_buffercache where isdirty) as dirty,
	(select sum(blks_read) from pg_stat_database)::bigint as page_faults,
	b.buffers_checkpoint as checkpoint_pages_sec,
	b.checkpoints_timed + b.checkpoints_req as checkpoint_group_pages,
	b.buffers_clean as lwriter_pages_sec,
	b.buffers_backend as lwriter_group_pages
from pg_stat_bgwriter b;

create view system.mnetwork as
select system.instance_id() as instance_id,
	0 as id,
	'tcp' as protocol,
	0::bigint as read_bytes_sec,
	0::bigint as write_bytes_sec,
	d.xact_commit + d.xact_rollback as requests_sec
from pg_stat_database d
where d.datname = current_database();

create view system.mprocesses as
select system.instance_id() as instance_id,
	0 as id,
	count(*) filter (where a.state = 'active') as busy,
	current_setting('max_connections')::bigint as total,
	count(*) filter (where a.wait_event_type = 'Lock') as queue,
	0::bigint as switch_per_sec,
	count(*) as connections
from pg_stat_activity a
where a.backend_type = 'client backend';
