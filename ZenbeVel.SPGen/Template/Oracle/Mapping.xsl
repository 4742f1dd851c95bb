<?xml version="1.0" encoding="utf-8"?>
<!-- Dratanor.Mapping command mapping of a table from OracleGenerator's XML: the READALL and
     READALLFK procedures under their own names, the others as <Table>.Load, .Create, .Update and
     .Delete; a key filled from a sequence is read back. The class is the transfer class of CSharp.xsl, in an assembly named after the schema. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:variable name="class" select="translate(/zenbevel/Table, ' ', '_')"/>

  <xsl:template match="/zenbevel">
    <commands parameterPrefix="p_">
      <xsl:apply-templates select="procedure[type = 'READALL']"/>
      <xsl:apply-templates select="procedure[type != 'READALL']"/>
    </commands>
  </xsl:template>

  <xsl:template name="parameter">
    <parameter name="{translate(name, ' ', '_')}" fieldName="{translate(name, ' ', '_')}"/>
  </xsl:template>

  <xsl:template match="procedure">
    <xsl:variable name="type" select="type"/>
    <command type="StoredProcedure">
      <xsl:attribute name="name">
        <xsl:choose>
          <xsl:when test="$type = 'READ'"><xsl:value-of select="$class"/>.Load</xsl:when>
          <xsl:when test="$type = 'INSERT'"><xsl:value-of select="$class"/>.Create</xsl:when>
          <xsl:when test="$type = 'UPDATE'"><xsl:value-of select="$class"/>.Update</xsl:when>
          <xsl:when test="$type = 'DELETE'"><xsl:value-of select="$class"/>.Delete</xsl:when>
          <xsl:otherwise><xsl:value-of select="name"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <commandtext><xsl:value-of select="/zenbevel/Table"/>_PKG.<xsl:value-of select="name"/></commandtext>
      <xsl:choose>
        <xsl:when test="$type = 'INSERT'">
          <xsl:for-each select="parameters/parameter">
            <parameter name="{name}" fieldName="{name}">
              <xsl:if test="SequenceName != ''"><xsl:attribute name="identity">true</xsl:attribute></xsl:if>
            </parameter>
          </xsl:for-each>
        </xsl:when>
        <xsl:when test="$type = 'UPDATE'">
          <xsl:for-each select="parameters/parameter | /zenbevel/primarykey"><xsl:call-template name="parameter"/></xsl:for-each>
        </xsl:when>
        <xsl:when test="$type = 'READ' or $type = 'DELETE'">
          <xsl:for-each select="/zenbevel/primarykey"><xsl:call-template name="parameter"/></xsl:for-each>
        </xsl:when>
        <xsl:when test="$type = 'READALLFK'">
          <xsl:for-each select="foreignkey"><xsl:call-template name="parameter"/></xsl:for-each>
        </xsl:when>
      </xsl:choose>
      <xsl:if test="$type = 'READALL'">
        <class name="{$class}" assemblyName="{/zenbevel/Schema}">
          <xsl:if test="/zenbevel/primarykey"><xsl:attribute name="pk"><xsl:value-of select="/zenbevel/primarykey[1]/name"/></xsl:attribute></xsl:if>
          <xsl:for-each select="parameters/parameter">
            <property name="{translate(name, ' ', '_')}" column="{name}" type="ROOT"/>
          </xsl:for-each>
        </class>
      </xsl:if>
    </command>
  </xsl:template>
</xsl:stylesheet>
