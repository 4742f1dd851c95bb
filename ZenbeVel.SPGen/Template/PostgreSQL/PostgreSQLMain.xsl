<?xml version="1.0" encoding="utf-8"?>
<!-- PostgreSQL functions from the XML that PostgreSqlGenerator builds. An INSERT parameter with a
     SequenceName takes its value from that sequence and the function returns it. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:variable name="table">"<xsl:value-of select="/zenbevel/TableSchema"/>"."<xsl:value-of select="/zenbevel/Table"/>"</xsl:variable>

  <xsl:template match="/zenbevel">
    <xsl:apply-templates select="procedure"/>
  </xsl:template>

  <xsl:template name="declare">p_<xsl:value-of select="name"/><xsl:text> </xsl:text><xsl:value-of select="type"/></xsl:template>
  <xsl:template name="column">"<xsl:value-of select="name"/>"</xsl:template>

  <xsl:template name="keyFilter">
    <xsl:text>&#10;  WHERE </xsl:text>
    <xsl:for-each select="/zenbevel/primarykey">
      <xsl:if test="position() > 1"> AND </xsl:if><xsl:value-of select="$table"/>.<xsl:call-template name="column"/> = p_<xsl:value-of select="name"/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="procedure">
    <xsl:variable name="type" select="type"/>
    <xsl:variable name="sequence" select="parameters/parameter[SequenceName != '']"/>
    <xsl:text>CREATE OR REPLACE FUNCTION "</xsl:text><xsl:value-of select="name"/><xsl:text>"(</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:for-each select="parameters/parameter[not(SequenceName != '')]"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:for-each select="parameters/parameter | /zenbevel/primarykey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READ' or $type = 'DELETE'">
        <xsl:for-each select="/zenbevel/primarykey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READALLFK'">
        <xsl:for-each select="foreignkey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
    </xsl:choose>
    <xsl:text>)&#10;RETURNS </xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT' and $sequence"><xsl:value-of select="$sequence[1]/type"/></xsl:when>
      <xsl:when test="$type = 'INSERT' or $type = 'UPDATE' or $type = 'DELETE'">void</xsl:when>
      <xsl:otherwise>
        <xsl:text>TABLE(</xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="column"/><xsl:text> </xsl:text><xsl:value-of select="type"/></xsl:for-each>
        <xsl:text>)</xsl:text>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text> AS $$&#10;</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:text>  INSERT INTO </xsl:text><xsl:value-of select="$table"/><xsl:text> (</xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="column"/></xsl:for-each>
        <xsl:text>)&#10;  VALUES (</xsl:text>
        <xsl:for-each select="parameters/parameter">
          <xsl:if test="position() > 1">, </xsl:if>
          <xsl:choose>
            <xsl:when test="SequenceName != ''">nextval('<xsl:value-of select="SequenceName"/>')</xsl:when>
            <xsl:otherwise>p_<xsl:value-of select="name"/></xsl:otherwise>
          </xsl:choose>
        </xsl:for-each>
        <xsl:text>)</xsl:text>
        <xsl:if test="$sequence">&#10;  RETURNING <xsl:for-each select="$sequence[1]"><xsl:call-template name="column"/></xsl:for-each></xsl:if>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:text>  UPDATE </xsl:text><xsl:value-of select="$table"/><xsl:text> SET </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="column"/> = p_<xsl:value-of select="name"/></xsl:for-each>
        <xsl:call-template name="keyFilter"/>
      </xsl:when>
      <xsl:when test="$type = 'DELETE'">
        <xsl:text>  DELETE FROM </xsl:text><xsl:value-of select="$table"/>
        <xsl:call-template name="keyFilter"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:text>  SELECT </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="$table"/>.<xsl:call-template name="column"/></xsl:for-each>
        <xsl:text> FROM </xsl:text><xsl:value-of select="$table"/>
        <xsl:if test="$type = 'READ'"><xsl:call-template name="keyFilter"/></xsl:if>
        <xsl:if test="$type = 'READALLFK'">
          <xsl:text>&#10;  WHERE </xsl:text>
          <xsl:for-each select="foreignkey"><xsl:if test="position() > 1"> AND </xsl:if><xsl:value-of select="$table"/>.<xsl:call-template name="column"/> = p_<xsl:value-of select="name"/></xsl:for-each>
        </xsl:if>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text>;&#10;$$ LANGUAGE sql;&#10;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
