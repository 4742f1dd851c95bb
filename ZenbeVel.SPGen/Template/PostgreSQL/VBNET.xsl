<?xml version="1.0" encoding="utf-8"?>
<!-- VB.NET transfer class, one property per column of the READALL procedure, from PostgreSqlGenerator's XML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:template match="/zenbevel">
    <xsl:text>Imports System&#10;&#10;''' &lt;summary&gt;Transfer object of table </xsl:text><xsl:value-of select="Table"/><xsl:text>.&lt;/summary&gt;&#10;Public Class </xsl:text>
    <xsl:value-of select="translate(Table, ' ', '_')"/><xsl:text>&#10;</xsl:text>
    <xsl:for-each select="procedure[type = 'READALL']/parameters/parameter">
      <xsl:variable name="type" select="translate(type, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')"/>
      <xsl:text>    Public Property </xsl:text><xsl:value-of select="translate(name, ' ', '_')"/><xsl:text> As </xsl:text>
      <xsl:choose>
        <xsl:when test="$type = 'int4' or $type = 'integer' or $type = 'serial'">Integer</xsl:when>
        <xsl:when test="$type = 'int8' or $type = 'bigint'">Long</xsl:when>
        <xsl:when test="$type = 'int2' or $type = 'smallint'">Short</xsl:when>
        <xsl:when test="$type = 'bool' or $type = 'boolean'">Boolean</xsl:when>
        <xsl:when test="$type = 'numeric' or $type = 'decimal' or $type = 'money'">Decimal</xsl:when>
        <xsl:when test="$type = 'float4' or $type = 'real'">Single</xsl:when>
        <xsl:when test="$type = 'float8'">Double</xsl:when>
        <xsl:when test="$type = 'timestamp' or $type = 'timestamptz' or $type = 'date'">DateTime</xsl:when>
        <xsl:when test="$type = 'bytea'">Byte()</xsl:when>
        <xsl:when test="$type = 'uuid'">Guid</xsl:when>
        <xsl:otherwise>String</xsl:otherwise>
      </xsl:choose>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>End Class&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
