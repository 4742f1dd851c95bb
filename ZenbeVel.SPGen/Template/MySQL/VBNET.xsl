<?xml version="1.0" encoding="utf-8"?>
<!-- VB.NET transfer class, one property per column of the READALL procedure, from MySqlGenerator's XML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:template match="/zenbevel">
    <xsl:text>Imports System&#10;&#10;''' &lt;summary&gt;Transfer object of table </xsl:text><xsl:value-of select="Table"/><xsl:text>.&lt;/summary&gt;&#10;Public Class </xsl:text>
    <xsl:value-of select="translate(Table, ' ', '_')"/><xsl:text>&#10;</xsl:text>
    <xsl:for-each select="procedure[type = 'READALL']/parameters/parameter">
      <xsl:text>    Public Property </xsl:text><xsl:value-of select="translate(name, ' ', '_')"/><xsl:text> As </xsl:text>
      <xsl:choose>
        <xsl:when test="type = 'int' or type = 'integer' or type = 'mediumint'">Integer</xsl:when>
        <xsl:when test="type = 'bigint'">Long</xsl:when>
        <xsl:when test="type = 'smallint'">Short</xsl:when>
        <xsl:when test="type = 'tinyint'">Byte</xsl:when>
        <xsl:when test="type = 'bit'">Boolean</xsl:when>
        <xsl:when test="type = 'decimal' or type = 'numeric'">Decimal</xsl:when>
        <xsl:when test="type = 'float'">Single</xsl:when>
        <xsl:when test="type = 'double' or type = 'real'">Double</xsl:when>
        <xsl:when test="type = 'date' or type = 'datetime' or type = 'timestamp'">DateTime</xsl:when>
        <xsl:when test="contains(type, 'blob') or contains(type, 'binary')">Byte()</xsl:when>
        <xsl:otherwise>String</xsl:otherwise>
      </xsl:choose>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>End Class&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
