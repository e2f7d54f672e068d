-- The traceability database's integration queues, as the program reads them.

CREATE TABLE Erp_Integracao_Artigos (
    intId int IDENTITY(1,1) PRIMARY KEY,
    strCodArtigo nvarchar(50) NULL,
    strNomeArtigo nvarchar(200) NULL,
    strAbreviatura nvarchar(50) NULL,
    strTipoArtigo nvarchar(20) NULL,
    strFamilia nvarchar(50) NULL,
    strCodBarras nvarchar(50) NULL,
    strUnidade nvarchar(10) NULL,
    strUnidadeCompra nvarchar(10) NULL,
    strUnidadeVenda nvarchar(10) NULL,
    strUnidadeEntrada nvarchar(10) NULL,
    strUnidadeSaida nvarchar(10) NULL,
    strIVA nvarchar(10) NULL,
    fltDesconto float NULL,
    strFornecedor nvarchar(50) NULL,
    bitAnulado bit NULL,
    bitMovStock bit NULL,
    bitGereNrsSerie bit NULL,
    bitGereLotes bit NULL,
    bitRetencao bit NULL,
    bitDevolucao bit NULL,
    strObservacoes nvarchar(1000) NULL,
    dtmAlteracao datetime NULL,
    fltPVP1 float NULL,
    fltPVP2 float NULL,
    fltPVP3 float NULL,
    fltPVP4 float NULL,
    fltPVP5 float NULL,
    fltPVP6 float NULL,
    intTentativas int NULL DEFAULT 0
)
GO

CREATE TABLE Erp_Integracao_Cab (
    intId int IDENTITY(1,1) PRIMARY KEY,
    strTipoDoc nvarchar(10) NULL,
    dtmDocumento datetime NULL,
    strCliente nvarchar(50) NULL,
    strArtigo nvarchar(50) NULL,
    fltQuantidade float NULL,
    strDocCybeZo nvarchar(50) NULL,
    strObservacoes nvarchar(1000) NULL,
    intTentativas int NULL DEFAULT 0
)
GO

CREATE TABLE Erp_Integracao_Lin (
    intIdCab int NOT NULL,
    strCodArtigo nvarchar(50) NULL,
    fltQuantidade float NULL,
    strArmazem nvarchar(50) NULL,
    strArmazemDestino nvarchar(50) NULL,
    strLote nvarchar(50) NULL,
    fltPrecoUnitario float NULL,
    strUnidade nvarchar(10) NULL,
    fltDesconto float NULL,
    strDocExterno nvarchar(50) NULL
)
GO

-- What left the queues: integrated, or discarded by the user.
CREATE TABLE Erp_Integracao_Log (
    intId int IDENTITY(1,1) PRIMARY KEY,
    strTipo nvarchar(20) NOT NULL,
    intIdOrigem int NOT NULL,
    strReferencia nvarchar(50) NULL,
    strNumDocERP nvarchar(50) NULL,
    bitDescartado bit NOT NULL,
    dtmRegisto datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
)
GO

CREATE TABLE Tbl_Emails (
    strCodAcao nvarchar(50) NOT NULL,
    strEmailDestinatarios nvarchar(1000) NULL
)
GO

-- Stands for the ERP's article table, which the view reads on a real install.
CREATE TABLE ERP_Artigos (
    Artigo nvarchar(50) NOT NULL PRIMARY KEY,
    ArmazemSugestao nvarchar(50) NULL
)
GO

CREATE VIEW USR_RST3_VIEW_ERP_Artigos AS
SELECT Artigo, ArmazemSugestao FROM ERP_Artigos
GO

CREATE PROCEDURE SP_ERP_Integracao_Driver_RemoveArticleForLog @Id int, @Discard bit
AS
INSERT INTO Erp_Integracao_Log (strTipo, intIdOrigem, strReferencia, bitDescartado)
SELECT 'Artigo', intId, strCodArtigo, @Discard FROM Erp_Integracao_Artigos WHERE intId = @Id;
DELETE FROM Erp_Integracao_Artigos WHERE intId = @Id;
GO

CREATE PROCEDURE SP_ERP_Integracao_Driver_RemoveDocumentForLog @IdCab int, @Discard bit, @DocNumber nvarchar(50)
AS
INSERT INTO Erp_Integracao_Log (strTipo, intIdOrigem, strReferencia, strNumDocERP, bitDescartado)
SELECT 'Documento', intId, strDocCybeZo, @DocNumber, @Discard FROM Erp_Integracao_Cab WHERE intId = @IdCab;
DELETE FROM Erp_Integracao_Lin WHERE intIdCab = @IdCab;
DELETE FROM Erp_Integracao_Cab WHERE intId = @IdCab;
GO
