<?xml version="1.0" encoding="utf-8"?>
<!-- C# transfer class, one property per column of the READALL procedure, from Db2Generator's XML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:template match="/zenbevel">
    <xsl:text>using System;&#10;&#10;/// &lt;summary&gt;Transfer object of table </xsl:text><xsl:value-of select="@Table"/><xsl:text>.&lt;/summary&gt;&#10;public class </xsl:text>
    <xsl:value-of select="translate(@Table, ' ', '_')"/><xsl:text>&#10;{&#10;</xsl:text>
    <xsl:for-each select="procedure[@type = 'READALL']/parameters/parameter">
      <xsl:variable name="type" select="translate(@type, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')"/>
      <xsl:text>    public </xsl:text>
      <xsl:choose>
        <xsl:when test="$type = 'integer'">int</xsl:when>
        <xsl:when test="$type = 'bigint'">long</xsl:when>
        <xsl:when test="$type = 'smallint'">short</xsl:when>
        <xsl:when test="$type = 'decimal'">decimal</xsl:when>
        <xsl:when test="$type = 'double' or $type = 'real'">double</xsl:when>
        <xsl:when test="$type = 'date' or $type = 'timestamp'">DateTime</xsl:when>
        <xsl:when test="$type = 'blob'">byte[]</xsl:when>
        <xsl:otherwise>string</xsl:otherwise>
      </xsl:choose>
      <xsl:text> </xsl:text><xsl:value-of select="translate(@name, ' ', '_')"/><xsl:text> { get; set; }&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>}&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
