<?xml version="1.0" encoding="utf-8"?>
<!-- DB2 SQL procedures from the XML that Db2Generator builds (attributes). Statements end with @:
     db2 -td@ -f script.sql -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:variable name="table"><xsl:value-of select="/zenbevel/@TableSchema"/>.<xsl:value-of select="/zenbevel/@Table"/></xsl:variable>

  <xsl:template match="/zenbevel">
    <xsl:apply-templates select="procedure"/>
  </xsl:template>

  <xsl:template name="declare">
    <xsl:text>IN P_</xsl:text><xsl:value-of select="@name"/><xsl:text> </xsl:text><xsl:value-of select="@type"/>
    <xsl:choose>
      <xsl:when test="(@type = 'VARCHAR' or @type = 'CHARACTER' or @type = 'CHAR') and @length != ''">(<xsl:value-of select="@length"/>)</xsl:when>
      <xsl:when test="@type = 'DECIMAL' and @precision != ''">(<xsl:value-of select="@precision"/>, <xsl:value-of select="@scale"/>)</xsl:when>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="keyFilter">
    <xsl:text> WHERE </xsl:text>
    <xsl:for-each select="/zenbevel/primarykey"><xsl:if test="position() > 1"> AND </xsl:if><xsl:value-of select="@name"/> = P_<xsl:value-of select="@name"/></xsl:for-each>
  </xsl:template>

  <xsl:template match="procedure">
    <xsl:variable name="type" select="@type"/>
    <xsl:variable name="insert" select="parameters/parameter[@IsIdentity != 'True']"/>
    <xsl:text>CREATE PROCEDURE </xsl:text><xsl:value-of select="@name"/><xsl:text> (</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:for-each select="$insert"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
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
    <xsl:text>)&#10;  LANGUAGE SQL&#10;</xsl:text>
    <xsl:if test="$type = 'READ' or $type = 'READALL' or $type = 'READALLFK'"><xsl:text>  DYNAMIC RESULT SETS 1&#10;</xsl:text></xsl:if>
    <xsl:text>BEGIN&#10;</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:text>  INSERT INTO </xsl:text><xsl:value-of select="$table"/><xsl:text> (</xsl:text>
        <xsl:for-each select="$insert"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="@name"/></xsl:for-each>
        <xsl:text>) VALUES (</xsl:text>
        <xsl:for-each select="$insert"><xsl:if test="position() > 1">, </xsl:if>P_<xsl:value-of select="@name"/></xsl:for-each>
        <xsl:text>);&#10;</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:text>  UPDATE </xsl:text><xsl:value-of select="$table"/><xsl:text> SET </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="@name"/> = P_<xsl:value-of select="@name"/></xsl:for-each>
        <xsl:call-template name="keyFilter"/><xsl:text>;&#10;</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'DELETE'">
        <xsl:text>  DELETE FROM </xsl:text><xsl:value-of select="$table"/><xsl:call-template name="keyFilter"/><xsl:text>;&#10;</xsl:text>
      </xsl:when>
      <xsl:otherwise>
        <xsl:text>  DECLARE C1 CURSOR WITH RETURN FOR SELECT </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:value-of select="@name"/></xsl:for-each>
        <xsl:text> FROM </xsl:text><xsl:value-of select="$table"/>
        <xsl:if test="$type = 'READ'"><xsl:call-template name="keyFilter"/></xsl:if>
        <xsl:if test="$type = 'READALLFK'">
          <xsl:text> WHERE </xsl:text>
          <xsl:for-each select="foreignkey"><xsl:if test="position() > 1"> AND </xsl:if><xsl:value-of select="@name"/> = P_<xsl:value-of select="@name"/></xsl:for-each>
        </xsl:if>
        <xsl:text>;&#10;  OPEN C1;&#10;</xsl:text>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text>END@&#10;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
