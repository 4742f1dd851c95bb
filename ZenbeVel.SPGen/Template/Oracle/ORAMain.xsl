<?xml version="1.0" encoding="utf-8"?>
<!-- Oracle: one package per table from the XML that OracleGenerator builds. Parameters take the
     column types (%TYPE); an INSERT key with a SequenceName is filled from that sequence and
     handed back; the READ procedures open a cursor. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:variable name="table"><xsl:value-of select="/zenbevel/Schema"/>.<xsl:value-of select="/zenbevel/Table"/></xsl:variable>
  <xsl:variable name="package"><xsl:value-of select="/zenbevel/Table"/>_PKG</xsl:variable>

  <xsl:template match="/zenbevel">
    <xsl:text>CREATE OR REPLACE PACKAGE </xsl:text><xsl:value-of select="$package"/><xsl:text> AS&#10;</xsl:text>
    <xsl:for-each select="procedure"><xsl:call-template name="signature"/><xsl:text>;&#10;</xsl:text></xsl:for-each>
    <xsl:text>END </xsl:text><xsl:value-of select="$package"/><xsl:text>;&#10;/&#10;&#10;CREATE OR REPLACE PACKAGE BODY </xsl:text><xsl:value-of select="$package"/><xsl:text> AS&#10;</xsl:text>
    <xsl:apply-templates select="procedure"/>
    <xsl:text>END </xsl:text><xsl:value-of select="$package"/><xsl:text>;&#10;/&#10;&#10;</xsl:text>
  </xsl:template>

  <xsl:template name="declare">
    <xsl:param name="mode" select="'IN'"/>
    <xsl:text>p_</xsl:text><xsl:value-of select="name"/><xsl:text> </xsl:text><xsl:value-of select="$mode"/><xsl:text> </xsl:text>
    <xsl:value-of select="$table"/>.<xsl:value-of select="name"/><xsl:text>%TYPE</xsl:text>
  </xsl:template>

  <xsl:template name="signature">
    <xsl:variable name="type" select="type"/>
    <xsl:text>  PROCEDURE </xsl:text><xsl:value-of select="name"/><xsl:text>(</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:for-each select="parameters/parameter">
          <xsl:if test="position() > 1">, </xsl:if>
          <xsl:call-template name="declare"><xsl:with-param name="mode"><xsl:choose><xsl:when test="SequenceName != ''">OUT</xsl:when><xsl:otherwise>IN</xsl:otherwise></xsl:choose></xsl:with-param></xsl:call-template>
        </xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:for-each select="parameters/parameter | /zenbevel/primarykey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'DELETE'">
        <xsl:for-each select="/zenbevel/primarykey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READ'">
        <xsl:for-each select="/zenbevel/primarykey"><xsl:call-template name="declare"/><xsl:text>, </xsl:text></xsl:for-each>
        <xsl:text>p_cursor OUT SYS_REFCURSOR</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'READALLFK'">
        <xsl:for-each select="foreignkey"><xsl:call-template name="declare"/><xsl:text>, </xsl:text></xsl:for-each>
        <xsl:text>p_cursor OUT SYS_REFCURSOR</xsl:text>
      </xsl:when>
      <xsl:otherwise>p_cursor OUT SYS_REFCURSOR</xsl:otherwise>
    </xsl:choose>
    <xsl:text>)</xsl:text>
  </xsl:template>

  <xsl:template name="keyFilter">
    <xsl:text> WHERE </xsl:text>
    <xsl:for-each select="/zenbevel/primarykey"><xsl:if test="position() > 1"> AND </xsl:if><xsl:value-of select="name"/> = p_<xsl:value-of select="name"/></xsl:for-each>
  </xsl:template>

  <xsl:template match="procedure">
    <xsl:variable name="type" select="type"/>
    <xsl:call-template name="signature"/>
    <xsl:text> IS&#10;  BEGIN&#10;</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:for-each select="parameters/parameter[SequenceName != '']">
          <xsl:text>    SELECT </xsl:text><xsl:value-of select="SequenceName"/><xsl:text>.NEXTVAL INTO p_</xsl:text><xsl:value-of select="name"/><xsl:text> FROM DUAL;&#10;</xsl:text>
        </xsl:for-each>
        <xsl:text>    INSERT INTO </xsl:text><xsl:value-of select="$table"/><xsl:text> (</xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="name"/></xsl:for-each>
        <xsl:text>) VALUES (</xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if>p_<xsl:value-of select="name"/></xsl:for-each>
        <xsl:text>);&#10;</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:text>    UPDATE </xsl:text><xsl:value-of select="$table"/><xsl:text> SET </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="name"/> = p_<xsl:value-of select="name"/></xsl:for-each>
        <xsl:call-template name="keyFilter"/><xsl:text>;&#10;</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'DELETE'">
        <xsl:text>    DELETE FROM </xsl:text><xsl:value-of select="$table"/><xsl:call-template name="keyFilter"/><xsl:text>;&#10;</xsl:text>
      </xsl:when>
      <xsl:otherwise>
        <xsl:text>    OPEN p_cursor FOR SELECT </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="name"/></xsl:for-each>
        <xsl:text> FROM </xsl:text><xsl:value-of select="$table"/>
        <xsl:if test="$type = 'READ'"><xsl:call-template name="keyFilter"/></xsl:if>
        <xsl:if test="$type = 'READALLFK'">
          <xsl:text> WHERE </xsl:text>
          <xsl:for-each select="foreignkey"><xsl:if test="position() > 1"> AND </xsl:if><xsl:value-of select="name"/> = p_<xsl:value-of select="name"/></xsl:for-each>
        </xsl:if>
        <xsl:text>;&#10;</xsl:text>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text>  END </xsl:text><xsl:value-of select="name"/><xsl:text>;&#10;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
