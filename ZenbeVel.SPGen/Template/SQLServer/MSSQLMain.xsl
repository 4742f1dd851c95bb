<?xml version="1.0" encoding="utf-8"?>
<!-- SQL Server stored procedures from the XML that SqlServerGenerator builds. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:variable name="table">[<xsl:value-of select="/zenbevel/Table"/>]</xsl:variable>

  <xsl:template match="/zenbevel">
    <xsl:apply-templates select="procedure"/>
  </xsl:template>

  <xsl:template name="declare">
    <xsl:text>&#10;  @</xsl:text><xsl:value-of select="translate(name, ' ', '_')"/><xsl:text> </xsl:text><xsl:value-of select="type"/>
    <xsl:choose>
      <xsl:when test="(type = 'varchar' or type = 'nvarchar' or type = 'char' or type = 'nchar' or type = 'varbinary' or type = 'binary') and length != ''">(<xsl:value-of select="length"/>)</xsl:when>
      <xsl:when test="(type = 'decimal' or type = 'numeric') and precision != ''">(<xsl:value-of select="precision"/>, <xsl:value-of select="scale"/>)</xsl:when>
    </xsl:choose>
  </xsl:template>
  <xsl:template name="param">@<xsl:value-of select="translate(name, ' ', '_')"/></xsl:template>

  <xsl:template name="keyFilter">
    <xsl:text>&#10;WHERE </xsl:text>
    <xsl:for-each select="/zenbevel/primarykey">
      <xsl:if test="position() > 1"> AND </xsl:if>[<xsl:value-of select="name"/>] = <xsl:call-template name="param"/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="procedure">
    <xsl:variable name="type" select="type"/>
    <xsl:variable name="insert" select="parameters/parameter[IsIdentity != 'True']"/>
    <xsl:text>IF OBJECT_ID(N'[dbo].[</xsl:text><xsl:value-of select="name"/><xsl:text>]', N'P') IS NOT NULL DROP PROCEDURE [dbo].[</xsl:text><xsl:value-of select="name"/><xsl:text>]&#10;GO&#10;CREATE PROCEDURE [dbo].[</xsl:text><xsl:value-of select="name"/><xsl:text>]</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:for-each select="$insert"><xsl:if test="position() > 1">,</xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:for-each select="parameters/parameter | /zenbevel/primarykey"><xsl:if test="position() > 1">,</xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READ' or $type = 'DELETE'">
        <xsl:for-each select="/zenbevel/primarykey"><xsl:if test="position() > 1">,</xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READALLFK'">
        <xsl:for-each select="foreignkey"><xsl:if test="position() > 1">,</xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
    </xsl:choose>
    <xsl:text>&#10;AS&#10;SET NOCOUNT ON&#10;</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:text>INSERT INTO </xsl:text><xsl:value-of select="$table"/><xsl:text> (</xsl:text>
        <xsl:for-each select="$insert"><xsl:if test="position() > 1">, </xsl:if>[<xsl:value-of select="name"/>]</xsl:for-each>
        <xsl:text>)&#10;VALUES (</xsl:text>
        <xsl:for-each select="$insert"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="param"/></xsl:for-each>
        <xsl:text>)</xsl:text>
        <xsl:if test="parameters/parameter[IsIdentity = 'True']">&#10;SELECT SCOPE_IDENTITY() AS NewID</xsl:if>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:text>UPDATE </xsl:text><xsl:value-of select="$table"/><xsl:text> SET </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if>[<xsl:value-of select="name"/>] = <xsl:call-template name="param"/></xsl:for-each>
        <xsl:call-template name="keyFilter"/>
      </xsl:when>
      <xsl:when test="$type = 'DELETE'">
        <xsl:text>DELETE FROM </xsl:text><xsl:value-of select="$table"/>
        <xsl:call-template name="keyFilter"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:text>SELECT </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if>[<xsl:value-of select="name"/>]</xsl:for-each>
        <xsl:text> FROM </xsl:text><xsl:value-of select="$table"/>
        <xsl:if test="$type = 'READ'"><xsl:call-template name="keyFilter"/></xsl:if>
        <xsl:if test="$type = 'READALLFK'">
          <xsl:text>&#10;WHERE </xsl:text>
          <xsl:for-each select="foreignkey"><xsl:if test="position() > 1"> AND </xsl:if>[<xsl:value-of select="name"/>] = <xsl:call-template name="param"/></xsl:for-each>
        </xsl:if>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text>&#10;GO&#10;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
