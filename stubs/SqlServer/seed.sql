-- Seed of the SQL Server stand-in: the ERP's databases, in SQLite's dialect. A line
-- "-- database: NAME [NAME...]" starts a script that runs in each named database file (NAME.db),
-- in order. Only the tables and columns that the project's SQL reads or writes. Text columns
-- compare without case (COLLATE NOCASE), as under SQL Server's default collation.

-- database: PRIEMPRE
CREATE TABLE CategoriasEmpresas (Categoria NVARCHAR(10) COLLATE NOCASE PRIMARY KEY, Descricao NVARCHAR(50) COLLATE NOCASE);
CREATE TABLE Empresas (Codigo NVARCHAR(10) COLLATE NOCASE PRIMARY KEY, IDNome NVARCHAR(100) COLLATE NOCASE NOT NULL,
  Categoria NVARCHAR(10) COLLATE NOCASE REFERENCES CategoriasEmpresas(Categoria), Inactiva BIT NOT NULL DEFAULT 0,
  IFLocalizacaoSede INT NOT NULL DEFAULT 1);
CREATE TABLE Utilizadores (Codigo NVARCHAR(20) COLLATE NOCASE PRIMARY KEY, Nome NVARCHAR(100) COLLATE NOCASE,
  Password NVARCHAR(50), Activo BIT NOT NULL DEFAULT 1, Administrador BIT NOT NULL DEFAULT 0,
  Email NVARCHAR(100) COLLATE NOCASE);
CREATE TABLE UtilizadoresAplicacoes (Utilizador NVARCHAR(20) COLLATE NOCASE NOT NULL REFERENCES Utilizadores(Codigo),
  Aplicacao NVARCHAR(10) COLLATE NOCASE NOT NULL, PRIMARY KEY (Utilizador, Aplicacao));
INSERT INTO CategoriasEmpresas VALUES ('COM', 'Comércio'), ('SERV', 'Serviços');
INSERT INTO Empresas VALUES ('DEMO', 'Empresa Demonstração, Lda', 'COM', 0, 1),
  ('ALFA', 'Alfa Distribuição, S.A.', 'COM', 0, 1),
  ('BETA', 'Beta Consultoria, Lda', 'SERV', 0, 1),
  ('ACOR', 'Açorlux Serviços, Lda', 'SERV', 0, 2),
  ('VELHA', 'Velha Empresa (inactiva)', 'COM', 1, 1);
INSERT INTO Utilizadores VALUES ('admin', 'Administrador', 'admin', 1, 1, 'admin@drarotro.test'),
  ('maria', 'Maria Contabilista', 'maria123', 1, 0, 'maria@drarotro.test'),
  ('antigo', 'Utilizador Inactivo', 'antigo', 0, 0, 'antigo@drarotro.test');
INSERT INTO UtilizadoresAplicacoes VALUES ('admin', 'ERP'), ('maria', 'ERP');

-- database: PRIDEMO PRIALFA PRIBETA PRIACOR
CREATE TABLE Exercicios (Ano INT PRIMARY KEY);
CREATE TABLE TiposLancamentoExercicio (Ano INT NOT NULL REFERENCES Exercicios(Ano), TipoLancamento NVARCHAR(3) COLLATE NOCASE NOT NULL,
  PRIMARY KEY (Ano, TipoLancamento));
CREATE TABLE PlanoContas (Ano INT NOT NULL REFERENCES Exercicios(Ano), Conta NVARCHAR(20) COLLATE NOCASE NOT NULL,
  Descricao NVARCHAR(100) COLLATE NOCASE, TipoConta NVARCHAR(1) COLLATE NOCASE NOT NULL,
  CONSTRAINT PK_PlanoContas PRIMARY KEY (Ano, Conta));
CREATE TABLE PlanoIVA (Ano INT NOT NULL REFERENCES Exercicios(Ano), Iva NVARCHAR(5) COLLATE NOCASE NOT NULL,
  Descricao NVARCHAR(100) COLLATE NOCASE, Taxa DECIMAL(5,2) NOT NULL DEFAULT 0, TipoConta NVARCHAR(1) COLLATE NOCASE,
  ClasseIva NVARCHAR(5) COLLATE NOCASE, Conta NVARCHAR(20) COLLATE NOCASE,
  CONSTRAINT PK_PlanoIVA PRIMARY KEY (Ano, Iva),
  CONSTRAINT FK_PlanoIVA_PlanoContas FOREIGN KEY (Ano, Conta) REFERENCES PlanoContas(Ano, Conta));
CREATE TABLE PlanoIvaModelos (Iva NVARCHAR(5) COLLATE NOCASE NOT NULL, Modelo NVARCHAR(10) COLLATE NOCASE NOT NULL,
  PRIMARY KEY (Iva, Modelo));
-- database: PRIDEMO
INSERT INTO Exercicios VALUES (2025), (2026);
INSERT INTO TiposLancamentoExercicio VALUES (2025, '000'), (2025, '001'), (2026, '000'), (2026, '001');
INSERT INTO PlanoContas VALUES
  (2025, '24', 'Estado e outros entes públicos', 'R'), (2025, '243', 'Imposto sobre o valor acrescentado', 'R'),
  (2025, '2432', 'IVA dedutível', 'R'), (2025, '24321', 'IVA dedutível - existências', 'M'),
  (2025, '2433', 'IVA liquidado', 'R'), (2025, '24331', 'IVA liquidado - operações gerais', 'M'),
  (2026, '24', 'Estado e outros entes públicos', 'R'), (2026, '243', 'Imposto sobre o valor acrescentado', 'R'),
  (2026, '2432', 'IVA dedutível', 'R'), (2026, '24321', 'IVA dedutível - existências', 'M'),
  (2026, '24322', 'IVA dedutível - outros bens e serviços', 'M'),
  (2026, '2433', 'IVA liquidado', 'R'), (2026, '24331', 'IVA liquidado - operações gerais', 'M'),
  (2026, '24332', 'IVA liquidado - taxa intermédia', 'M'),
  (2026, '248', 'Outras tributações', 'R');
INSERT INTO PlanoIVA VALUES
  (2025, '1', 'Classes de IVA', 0, 'R', '1', NULL), (2025, '11', 'IVA dedutível 23%', 23, 'D', '1', '24321'),
  (2025, '12', 'IVA liquidado 23%', 23, 'L', '1', '24331'),
  (2026, '1', 'Classes de IVA', 0, 'R', '1', NULL), (2026, '11', 'IVA dedutível 23%', 23, 'D', '1', '24321'),
  (2026, '12', 'IVA dedutível outros 23%', 23, 'D', '1', '24322'), (2026, '13', 'IVA liquidado 23%', 23, 'L', '1', '24331'),
  (2026, '14', 'IVA liquidado 13%', 13, 'L', '1', '24332');

-- database: PRIALFA
INSERT INTO Exercicios VALUES (2026);
INSERT INTO TiposLancamentoExercicio VALUES (2026, '000');
INSERT INTO PlanoContas VALUES
  (2026, '243', 'Imposto sobre o valor acrescentado', 'R'), (2026, '2432', 'IVA dedutível', 'R'),
  (2026, '24321', 'IVA dedutível - existências', 'M'), (2026, '2433', 'IVA liquidado', 'R'),
  (2026, '24331', 'IVA liquidado - operações gerais', 'M'),
  (2026, '2489', 'IVA de caixa (existente)', 'R'), (2026, '24892', 'IVA de caixa dedutível (existente)', 'R'),
  (2026, '248921', 'IVA de caixa dedutível - existências (existente)', 'M');
INSERT INTO PlanoIVA VALUES
  (2026, '1', 'Classes de IVA', 0, 'R', '1', NULL), (2026, '11', 'IVA dedutível 23%', 23, 'D', '1', '24321'),
  (2026, '13', 'IVA liquidado 23%', 23, 'L', '1', '24331');

-- database: PRIBETA
INSERT INTO Exercicios VALUES (2025), (2026);
INSERT INTO TiposLancamentoExercicio VALUES (2026, '000');
INSERT INTO PlanoContas VALUES
  (2026, '243', 'Imposto sobre o valor acrescentado', 'R'), (2026, '2432', 'IVA dedutível', 'R'),
  (2026, '24321', 'IVA dedutível - serviços', 'M'), (2026, '2433', 'IVA liquidado', 'R'),
  (2026, '24331', 'IVA liquidado - serviços', 'M'), (2026, '24339', 'IVA liquidado - regularizações', 'M');
INSERT INTO PlanoIVA VALUES
  (2026, '1', 'Classes de IVA', 0, 'R', '1', NULL), (2026, '11', 'IVA dedutível 23%', 23, 'D', '1', '24321'),
  (2026, '13', 'IVA liquidado 23%', 23, 'L', '1', '24331'), (2026, '19', 'IVA regularizações', 23, 'L', '1', '24339');

-- database: PRIACOR
INSERT INTO Exercicios VALUES (2026);
INSERT INTO PlanoContas VALUES (2026, '243', 'Imposto sobre o valor acrescentado', 'R'), (2026, '24321', 'IVA dedutível', 'M');
INSERT INTO PlanoIVA VALUES (2026, '11', 'IVA dedutível 16%', 16, 'D', '1', '24321');
