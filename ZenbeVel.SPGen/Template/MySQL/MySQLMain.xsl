<?xml version="1.0" encoding="utf-8"?>
<!-- MySQL stored procedures from the XML that MySqlGenerator builds (zenbevel/procedure/parameters/parameter, zenbevel/primarykey). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:variable name="table" select="/zenbevel/Table"/>

  <xsl:template match="/zenbevel">
    <xsl:apply-templates select="procedure"/>
  </xsl:template>

  <!-- A parameter or key column as "p_Name type" -->
  <xsl:template name="declare">
    <xsl:text>IN p_</xsl:text><xsl:value-of select="translate(name, ' ', '_')"/><xsl:text> </xsl:text>
    <xsl:value-of select="type"/>
    <xsl:choose>
      <xsl:when test="(type = 'varchar' or type = 'char' or type = 'varbinary' or type = 'binary') and length != ''">(<xsl:value-of select="length"/>)</xsl:when>
      <xsl:when test="(type = 'decimal' or type = 'numeric') and precision != ''">(<xsl:value-of select="precision"/>,<xsl:value-of select="scale"/>)</xsl:when>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="column">`<xsl:value-of select="name"/>`</xsl:template>
  <xsl:template name="param">p_<xsl:value-of select="translate(name, ' ', '_')"/></xsl:template>

  <!-- WHERE on the primary key: `Key` = p_Key AND ... -->
  <xsl:template name="keyFilter">
    <xsl:text>  WHERE </xsl:text>
    <xsl:for-each select="/zenbevel/primarykey">
      <xsl:if test="position() > 1"> AND </xsl:if>
      <xsl:text>`</xsl:text><xsl:value-of select="$table"/>`.<xsl:call-template name="column"/> = <xsl:call-template name="param"/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="procedure">
    <xsl:variable name="type" select="type"/>
    <xsl:text>DROP PROCEDURE IF EXISTS `</xsl:text><xsl:value-of select="name"/><xsl:text>`;&#10;DELIMITER //&#10;CREATE PROCEDURE `</xsl:text>
    <xsl:value-of select="name"/><xsl:text>`(</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:for-each select="/zenbevel/primarykey | parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READ' or $type = 'DELETE'">
        <xsl:for-each select="/zenbevel/primarykey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
      <xsl:when test="$type = 'READALLFK'">
        <xsl:for-each select="foreignkey"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="declare"/></xsl:for-each>
      </xsl:when>
    </xsl:choose>
    <xsl:text>)&#10;BEGIN&#10;</xsl:text>
    <xsl:choose>
      <xsl:when test="$type = 'INSERT'">
        <xsl:text>  INSERT INTO `</xsl:text><xsl:value-of select="$table"/><xsl:text>` (</xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="column"/></xsl:for-each>
        <xsl:text>)&#10;  VALUES (</xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="param"/></xsl:for-each>
        <xsl:text>);&#10;  SELECT LAST_INSERT_ID() AS NewID;&#10;</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'UPDATE'">
        <xsl:text>  UPDATE `</xsl:text><xsl:value-of select="$table"/><xsl:text>` SET </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if>`<xsl:value-of select="$table"/>`.<xsl:call-template name="column"/> = <xsl:call-template name="param"/></xsl:for-each>
        <xsl:text>&#10;</xsl:text><xsl:call-template name="keyFilter"/><xsl:text>;&#10;</xsl:text>
      </xsl:when>
      <xsl:when test="$type = 'DELETE'">
        <xsl:text>  DELETE FROM `</xsl:text><xsl:value-of select="$table"/><xsl:text>`&#10;</xsl:text>
        <xsl:call-template name="keyFilter"/><xsl:text>;&#10;</xsl:text>
      </xsl:when>
      <xsl:otherwise>
        <xsl:text>  SELECT </xsl:text>
        <xsl:for-each select="parameters/parameter"><xsl:if test="position() > 1">, </xsl:if><xsl:call-template name="column"/></xsl:for-each>
        <xsl:text> FROM `</xsl:text><xsl:value-of select="$table"/><xsl:text>`</xsl:text>
        <xsl:if test="$type = 'READ'"><xsl:text>&#10;</xsl:text><xsl:call-template name="keyFilter"/></xsl:if>
        <xsl:if test="$type = 'READALLFK'">
          <xsl:text>&#10;  WHERE </xsl:text>
          <xsl:for-each select="foreignkey"><xsl:if test="position() > 1"> AND </xsl:if>`<xsl:value-of select="$table"/>`.<xsl:call-template name="column"/> = <xsl:call-template name="param"/></xsl:for-each>
        </xsl:if>
        <xsl:text>;&#10;</xsl:text>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text>END //&#10;DELIMITER ;&#10;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
